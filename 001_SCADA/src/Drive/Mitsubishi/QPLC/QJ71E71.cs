/*
 * SLMP binary driver variant that adds a network number (default 2) to each command. It reads each
 * reply in two stages: a fixed 21-byte head, then a length computed from the head. Commands are
 * built as QCmd, and replies are wrapped in MelSoftMessage, with exchange exceptions turned into
 * an ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.Drive.Mitsubishi.QPLC
{
    /// <summary>
    /// 三菱MC3,4E帧通讯驱动
    /// </summary>
    [Attr.Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱QJ71E71(MelSoft)")]
    [Description("此协议支持三菱QJ71E71(MelSoft) 端口号5002不可改,默认网络号 2")]
    public class QJ71E71 : SLMP.SLMPBin
    {
        public QJ71E71(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        public int NetID { get; set; } = 2;

        public QJ71E71(Comm.IComm comm, int address) : base(comm, address)
        {
            // Bit areas switch to bit-level address width; word areas keep the base setting.
            this.RegAreas.ForEach(t =>
            {
                if (t.RegDataType == RegDataType.Bit)
                { t.AddressWidth = AddressWidth.AddressLayoutBit; }
                return;
            });
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            MelSoftMessage message = new MelSoftMessage(this, cmd.RegArea);
            lock (this.Comm)
            {
                try
                {
                    // ComputeLengthFromData reads bytes 19 and 20, low byte first: 0x0C and 0x00
                    // give 12.
                    List<byte> bytes = this.Comm.ReadBytes(cmd.Encoding(), new Comm.ResponseInfo(SCADA.Comm.ResponseType.LengthAndUnknownLength)
                    {
                        Length = 21,
                        ComputeLengthFromData = (data) => data[20] * 256 + data[19] //第20,第21字节
                    });
                    if (bytes?.Count > 0)
                    {
                        message.MessageBody = bytes;
                    }
                    else
                    {
                        // A null or empty read leaves MessageBody unset and records this error
                        // instead.
                        message.ErrorMsg = this.GetType().Name + " 收据包头部长度不足21个字节";
                    }
                }
                catch (Exception ex)
                {
                    message.ErrorMsg = this.GetType().Name + " " + ex.Message;
                }
            }
            return message;
        }

        protected override BaseCmd CreateCmd(RegArea area, int address, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            // NetID is copied onto each command when it is built, so changing it later affects
            // only commands created afterwards.
            return new QCmd { NetID = this.NetID, DataDirect = DataDirect, RegArea = area, Address = address, DataLength = DataLength, DeviceAddress = this.DeviceAddress };
        }
    }
}
