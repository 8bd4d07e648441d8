/*
 * Receives CR LF terminated text from an Atlas PF600 and publishes final torque, final angle and
 * status through ListenReg. Each line is split on commas, and each item is parsed into a quoted
 * key and a trailing number. The key's first letter is capitalised, and if the key names a listen
 * register, the number is stored there. Writing is not supported.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Atlas
{
    [Company("阿特拉斯(Atlas)")]
    [DisplayName("Atlas PF600")]
    [Description("Atlas PF600 系列 驱动 ")]
    [DefaultCommWay(typeof(TcpServerComm),Port =2002)]
    public class PF600 : BaseDevice
    {
        public PF600(IComm comm, int address)
        {
            Comm = comm;
            DeviceAddress = address;
            // A null comm is allowed; the registers are still created but never receive values.
            if (comm!=null)
            {
                // The comm layer is told that a response ends at CR LF, and that line is what
                // Comm_DataReceived splits.
                comm.ResponseInfos = new List<ResponseInfo>() { new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D, 0x0A } } };
                comm.DataReceived += Comm_DataReceived;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            }
            ListenReg.Add("FinalTorque", new RegInfo()
            {
                RegName = "FinalTorque",
                Protocol = this,
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "最终扭矩"
                }
            });
            ListenReg.Add("FinalAngle", new RegInfo()
            {
                RegName = "FinalAngle",
                Protocol = this,
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "最终角度"
                }
            });
            ListenReg.Add("Status", new RegInfo()
            {
                RegName = "Status",
                Protocol = this,
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Default,
                    Annotation = "状态"
                }
            });

        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }

        /// <summary>
        /// The text address is ignored, so the device address is always 0.
        /// </summary>
        public PF600(IComm comm, string addr):this(comm,0)
        {
        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            var msg = e.ReceiveMsg.Trim().Split(',');
            foreach (var msgItem in msg)
            {
                if (ItemParse(msgItem,out var key,out var value) && key.Length > 0)
                {
                    // Capitalising only the first letter maps a received key such as "finalTorque"
                    // onto "FinalTorque". Keys that differ in any other letter are skipped.
                    var newKey= key.Substring(0, 1).ToUpper() + key.Substring(1);
                    if (!ListenReg.ContainsKey(newKey))
                    {
                        continue;
                    }
                    if (newKey=="Status")
                    {
                        // Status is stored as an integer, truncating the parsed float, so 2.0
                        // becomes 2.
                        ListenReg[newKey].Value = (int?)value;
                    }
                    else
                    {
                        ListenReg[newKey].Float = value;
                    }
                }
            }
        }
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }


        bool ItemParse(string src,out string key,out float value)
        {
            key = "";
            value = 0f;
            try
            {
                key =Regex.Match(src, @"(?<=\"")\S{1,}(?=\"")").Value;
                // The value must be the last token after whitespace, so the item "finalTorque"
                // 12.5 gives key finalTorque and value 12.5. A missing or non-numeric value
                // throws, and the item is dropped with false.
                value = float.Parse(Regex.Match(src, @"(?<=\s)\S{1,}$").Value);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
