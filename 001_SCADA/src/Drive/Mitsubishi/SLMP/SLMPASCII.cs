/*
 * ASCII-coded variant of the SLMPBin driver. The constructor switches the code type and halves
 * each area's read count, and CreateCmd produces SLMPASCIICmd frames. SendCmd sends the encoded
 * frame over the channel while holding a lock on it, reads a response whose length comes from its
 * own header, and returns the result in an SLMPASCIIMessage. Failures are reported through
 * ErrorMsg rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;
namespace SCADA.Drive.Mitsubishi.SLMP
{
    /// <summary>
    /// 此协议支持三菱PLC通过(ASCII)的方式通讯
    /// </summary>
    [Company(Consts.CompanyNames.Mitsubishi)]
    [DisplayName("三菱 SLMP/MC3E(ASCII)")]
    [Description("此协议支持 三菱 SLMP/MC3E(ASCII)")]
    public class SLMPASCII : SLMPBin
    {
        /// <summary>
        /// 构造一个实例
        /// </summary>
        /// <param name="comm">通信通道</param>
        /// <param name="address">PLC本地站号范围（0~255）</param>
        public SLMPASCII(IComm comm, string address) : this(comm,
            string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// 构造一个实例
        /// </summary>
        /// <param name="comm">通信通道</param>
        /// <param name="address">PLC本地站号范围（0~255）</param>
        public SLMPASCII(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.ASCII;
            TargetDevice = "SLMP ASCII";
            // Integer division, so an odd count rounds down. In ASCII form each byte is sent as
            // two hex characters, as SLMPASCIICmd's formatting shows.
            RegAreas.ForEach(t => t.OnceReadCnt /= 2);
        }

        protected override BaseCmd CreateCmd(RegArea area, int address, DataDirect DataDirect = DataDirect.Read,
            int DataLength = 1)
        {
            return new SLMPASCIICmd()
            {
                DataDirect = DataDirect,
                RegArea = area,
                Address = address,
                DataLength = DataLength
            };
        }


        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            SLMPASCIIMessage Message = new SLMPASCIIMessage(this, cmd.RegArea);
            if (Comm == null)
            {
                Message.ErrorMsg = "通信通道不能为空";
                return Message;
            }

            // Locking the channel object keeps every driver that shares it from interleaving
            // requests and replies.
            lock (Comm)
            {
                try
                {
                    // The first 18 characters arrive as a fixed header. The four ASCII hex
                    // characters at offset 14 give how many more characters follow, the same field
                    // SLMPASCIICmd.Encoding fills in a request; for example, 000C means 12 more.
                    var MessageBody = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 18,
                        ComputeLengthFromData = (datas) =>
                        {
                            return Convert.ToInt32(Encoding.ASCII.GetString(datas.Skip(14).Take(4).ToArray()), 16);
                        }
                    });
                    if (MessageBody?.Count > 0)
                        Message.MessageBody = MessageBody;
                    else
                        Message.ErrorMsg = GetType().Name + " 收据包头部长度不足18个字节";
                }
                catch (Exception ex)
                {
                    Message.ErrorMsg = GetType().Name + " " + ex.Message;
                }
            }

            return Message;
        }
    }
}
