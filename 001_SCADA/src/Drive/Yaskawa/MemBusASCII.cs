/*
 * Memobus ASCII driver for serial links. It reuses BaseMemoBus with ASCII coding, supplies only
 * the send and receive step, and hands each reply to the Modbus ASCII message class.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;

namespace SCADA.Drive.Yaskawa
{
    /// <summary>
    /// Memobus ASCII协议
    /// </summary>
    [Company("安川电机(Yaskawa)")]
    [DisplayName("YASKAWA(Memobus ASCII)")]
    [Description("此协议支持安川PLC使用Memobus ASCII通信")]
    [DefaultCommWay(typeof(SerialComm), BaudRate = 9600, Parity = System.IO.Ports.Parity.Even, DataBits = 8, StopBits = System.IO.Ports.StopBits.One)]
    public class MemBusASCII : BaseMemoBus
    {
        public MemBusASCII(IComm comm, int address) : base(comm, address, CodeType.ASCII) { }

        public MemBusASCII(IComm comm, string address) : base(comm, address, CodeType.ASCII) { }

        /// <summary>
        /// 发送和接收相应离散寄存器的命令
        /// </summary>
        /// <param name="cmd">写命令，可能有发送的数据</param>
        /// <returns>采集的数据</returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // The Comm lock keeps each write and its reply together. Reading stops at the CR LF
            // pair that ends an ASCII frame, and the raw bytes are stored in MessageBody for the
            // message class to decode.
            lock (Comm)
            {
                var responseMsg = new Modbus.ModbusASCIIMessage(this, cmd.RegArea)
                {
                    MessageBody =
                    Comm.ReadBytes(cmd.Encoding(),
                    new ResponseInfo(ResponseType.EndFlag)
                    { EndFlags = new byte[] { 0x0D, 0x0A } })
                };

                return responseMsg;
            }
        }
    }
}
