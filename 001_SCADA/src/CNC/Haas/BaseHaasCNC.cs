/*
 * Polls a Haas controller with text queries. Each scan sends a fixed series of "?Q…" commands.
 * Each reply is decoded by HaasMessage into its full text and a final comma-separated value, and
 * the value is stored in a base CNC register only when the reply starts with the expected prefix.
 * Serial and TCP variants differ only in the end bytes that mark a complete reply. Any exception
 * during a scan, including a missing reply, marks the device unconnected and the scan as failed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SCADA.Comm;
using SCADA.Drive;

namespace SCADA.CNC.Haas
{
    public abstract class BaseHaasCNC : BaseCNCDevice
    {
        /// <summary>
        /// Set once by the constructor; SendCmd reads it to choose the end bytes of a reply.
        /// </summary>
        private CommunicationModel CommunicationModel { get; set; }

        public BaseHaasCNC(IComm comm, CommunicationModel model, int addr) : base(comm)
        {
            this.ConnectStateChanged += HaasCNC_ConnectStateChanged;
            this.CommunicationModel = model;
        }

        private void HaasCNC_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
        }
        public BaseHaasCNC(IComm comm, CommunicationModel model, string addr) : this(comm, model, int.Parse(addr))
        {
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return true;
        }

        protected override bool OnScan()
        {
            try
            {
                DateTime now = DateTime.Now;
                // SendCmd returns null when the channel gives no reply, so reading MessageStr then
                // throws and the catch below ends the scan as UnConnect.
                HaasMessage msg = SendCmd("Q100");
                if (msg.MessageStr.StartsWith(">SERIAL NUMBER"))
                {
                    ListenReg[BaseCNCDevice.SeriesNo].StringValue = msg.Value;
                    ListenReg[BaseCNCDevice.SeriesNo].LastUpdateTime = now;
                }
                msg = SendCmd("Q101");
                if (msg.MessageStr.StartsWith(">SOFTWARE VERSION"))
                {
                    ListenReg[BaseCNCDevice.Version].StringValue = msg.Value;
                    ListenReg[BaseCNCDevice.Version].LastUpdateTime = now;
                }
                msg = SendCmd("Q104");
                if (msg.MessageStr.StartsWith(">MODE"))
                {
                    ListenReg[BaseCNCDevice.CurrentRunMode].StringValue = msg.Value;
                    ListenReg[BaseCNCDevice.CurrentRunMode].LastUpdateTime = now;
                }
                msg = SendCmd("Q300");
                // Unlike the other queries, no prefix is checked here; TimeSpanToSecond returns 0
                // when the value is not three colon-separated fields.
                ListenReg[BaseCNCDevice.PowerOnTime].Int32 = TimeSpanToSecond(msg.Value);
                ListenReg[BaseCNCDevice.PowerOnTime].LastUpdateTime = now;
                msg = SendCmd("Q303");
                if (msg.MessageStr.StartsWith(">LAST CYCLE"))
                {
                    // TimeSpan.Parse throws on a malformed value, which fails the whole scan; the
                    // fractional seconds are truncated by the int cast.
                    ListenReg[BaseCNCDevice.CuttingTimePerCycle].Int32 = (int)TimeSpan.Parse(msg.Value).TotalSeconds;
                    ListenReg[BaseCNCDevice.CuttingTimePerCycle].LastUpdateTime = now;
                }
                msg = SendCmd("Q402");
                if (msg.MessageStr.StartsWith(">M30"))
                {
                    ListenReg[BaseCNCDevice.PartCount].Int32 = int.Parse(msg.Value);
                    ListenReg[BaseCNCDevice.PartCount].LastUpdateTime = now;
                }
                msg = SendCmd("Q500");
                if (msg.MessageStr.StartsWith(">PROGRAM"))
                {
                    // For a reply starting ">PROGRAM", the status is the third comma-separated
                    // field rather than the last one that Value holds.
                    ListenReg[BaseCNCDevice.Status].StringValue = Regex.Split(msg.MessageStr, ",")[2].Trim();
                }
                else if (msg.MessageStr.StartsWith(">STATUS"))
                {
                    ListenReg[Status].StringValue = msg.Value;
                }
                ListenReg[Status].LastUpdateTime = now;
                msg = GetMacroValue(1098);
                msg = GetMacroValue(3026);
                // GetMacroValue returns null unless the reply starts with ">MACRO", which leaves
                // the register untouched.
                if (msg != null)
                {
                    ListenReg[ToolNumber].StringValue = msg.Value;
                    ListenReg[ToolNumber].LastUpdateTime = now;
                }
                msg = GetMacroValue(3027);
                if (msg != null)
                {
                    // The macro text is parsed as a float and truncated, so "1200.5" stores 1200;
                    // unparsable text throws into the catch.
                    ListenReg[ActSpindleSpeed].Int32 = (int)float.Parse(msg.Value);
                    ListenReg[ActSpindleSpeed].LastUpdateTime = now;
                }
                msg = GetMacroValue(3004);

                ConnectState = ConnectStates.Connected;
                return true;
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
            }
            ConnectState = ConnectStates.UnConnect;
            return false;
        }

        /// <summary>
        /// Sends "?" + command + carriage return as ASCII and waits until the reply ends with the
        /// given byte sequence. The TCP variant expects an extra 0x17 before CR LF and '&gt;',
        /// which HaasMessage.Decoding strips. The method returns null when the channel returns no
        /// bytes.
        /// </summary>
        private HaasMessage SendCmd(string cmdStr)
        {
            ResponseInfo resInfo;
            if (CommunicationModel == CommunicationModel.Serial)
            {
                resInfo = new ResponseInfo(ResponseType.EndFlag)
                {
                    EndFlags = new byte[] { 0x0D, 0x0A, (byte)'>' }
                };
            }
            else
            {
                resInfo = new ResponseInfo(ResponseType.EndFlag)
                {
                    EndFlags = new byte[] { 0x17, 0x0D, 0x0A, (byte)'>' }
                };
            }
            var resp = Comm.ReadBytes(Encoding.ASCII.GetBytes("?" + cmdStr + "\r").ToList(), resInfo);
            if (resp != null)
            {
                return new HaasMessage(this, null)
                {
                    MessageBody = resp
                };
            }
            return null;
        }

        /// <summary>
        /// Queries one macro variable with "Q600 n"; the caller gets the message only if the reply
        /// starts with "&gt;MACRO", and null otherwise.
        /// </summary>
        private HaasMessage GetMacroValue(int macroNo)
        {
            var msg = SendCmd(string.Format("Q600 {0}", macroNo));
            if (msg.MessageStr.StartsWith(">MACRO"))
            {
                return msg;
            }
            return null;
        }

        /// <summary>
        /// Converts "h:m:s" text to seconds. Example: "12:34:56" gives 12×3600 + 34×60 + 56 =
        /// 45296. Any other number of fields gives 0, and non-numeric fields make int.Parse throw.
        /// </summary>
        private int TimeSpanToSecond(string str)
        {
            var vals = Regex.Split(str, ":");
            if (vals.Length == 3)
            {
                return int.Parse(vals[0]) * 3600 + int.Parse(vals[1]) * 60 + int.Parse(vals[2]);
            }
            return 0;
        }
    }

    [DisplayName("哈斯控制器(串口)")]
    public class HaasCNCSerial : BaseHaasCNC
    {
        public HaasCNCSerial(IComm comm, int addr) : base(comm, CommunicationModel.Serial, addr)
        {
        }
        public HaasCNCSerial(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }
    }

    [DisplayName("哈斯控制器(以太网)")]
    public class HaasCNCTcp : BaseHaasCNC
    {
        public HaasCNCTcp(IComm comm, int addr) : base(comm, CommunicationModel.Tcp, addr)
        {
        }
        public HaasCNCTcp(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }
    }
}
