/*
 * Serial driver for the format 1 text protocol on top of FX2N. It records the frame format and
 * checksum setting that MCMessage reads back. It sets bit areas to half-byte address width and
 * word areas to ABCD order, and writes single bits as 1 or 0.
 */
using System.IO.Ports;
using System.ComponentModel;
using System.Linq;

using SCADA.Comm;

namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC格式1通讯驱动
    /// </summary>
    [Attr.Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱MC 格式1")]
    [Description("三菱MC协议通信,可与三菱232DB,485DB,QJ71C24 模块通信,通信参数请与配置保持一致")]
    public class MCF1 : FX.FX2N
    {
        /// <summary>
        /// MCMessage reads these two properties to size the reply trailer and to decide whether to
        /// verify the checksum; subclasses change them in their constructors.
        /// </summary>
        internal bool IsIncluedCheckSum { get; set; }
        internal MCTypes MCType { get; set; }
        /// <summary>
        /// Default serial settings are 9600 baud, even parity, 7 data bits, station 1.
        /// </summary>
        public MCF1(string comName) : this(new SerialComm(new SerialPort(comName, 9600, Parity.Even, 7)), 1)
        {
        }
        public MCF1(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        public MCF1(Comm.IComm commWay, int address) : base(commWay,address)
        {
            this.MCType = MCTypes.Format1;
            this.RegAreas.Where(t =>t.RegDataType==RegDataType.Bit)
                .ToList().ForEach(t => t.AddressWidth = AddressWidth.AddressLayoutHalfByte);
            this.RegAreas.Where(t => t.RegDataType == RegDataType.Word)
                .ToList().ForEach(t =>t.ASCIIFourByteSeq = FourByteSeq.ABCD);       
        }

        public override ExecuteResult<bool> SetBit(string regName)
        {
            return this.WriteReg(regName,new int[] {1});
        }

        public override ExecuteResult<bool> ResetBit(string tagName)
        {
            return this.WriteReg(tagName, new int[1]);
        }
    }
}
