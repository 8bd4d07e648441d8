/*
 * Q-series binary SLMP driver, identical to SLMPBin except that, once the base has built its
 * areas, the constructor sets areas X and Y to hexadecimal addressing.
 */
using SCADA.Attr;
using System.ComponentModel;

namespace SCADA.Drive.Mitsubishi.SLMP
{
    /// <summary>
    /// 此协议支持三菱Q系列PLC通过(二进制)的方式通讯<br />
    /// Q系列PLC通过以太网模块支持此协议类库，一般为QJ71E71,由于共享相同端口，物联终助手与上位机不能同时访问
    /// </summary>
    [Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱Q系列 SLMP/MC3E（二进制）")]
    [Description("此协议支持 三菱 SLMP/MC3E(二进制),与QJ71E71通信时端口为5002")]
    public class QSLMPBin : SLMPBin
    {
        /// <summary>
        /// 构造一个实例
        /// </summary>
        /// <param name="comm">通信通道</param>
        /// <param name="address">PLC本地站号范围（0~255）</param>
        public QSLMPBin(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// The string overload maps null or empty text to station 0 and otherwise calls int.Parse,
        /// which throws on non-numeric text.
        /// </summary>
        public QSLMPBin(Comm.IComm comm, int address) : base(comm, address)
        {
            RegAreas.Find(t => t.AreaName == "X").AddressType = AddressType.HEX;
            RegAreas.Find(t => t.AreaName == "Y").AddressType = AddressType.HEX;
        }
    }
}
