/*
 * Reads a weighing scale that pushes text lines. The constructor creates four listened values
 * (state, mode, weight and unit), frames incoming data on CR LF and mirrors the link's connect
 * state. Each received line is split and written into those values, and then OnScanCompleted is
 * raised. WriteReg sends nothing and always returns true.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace SCADA.Drive.YingZhan
{
    /// <summary>
    /// AWH 电子称
    /// </summary>
    [DisplayName("上海英展(AWH)")]
    [Description("此协议支持上海英展AWH系列电子称,默认参数1200,N,8,1")]

    [DefaultCommWay(typeof(SerialComm), BaudRate = 1200, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One)]
    public class AWH : BaseDevice
    {

        public AWH(IComm comm, int addr)
        {
            Comm = comm;
            DeviceAddress = addr;
            ListenReg.Add("State", new RegInfo { RegName = "State", Comment = new RegAnnotation() { ViewType = RegViewType.String, Annotation = "状态" } });
            ListenReg.Add("Model", new RegInfo { RegName = "Model", Comment = new RegAnnotation() { ViewType = RegViewType.String, Annotation = "模式" } });
            ListenReg.Add("Data", new RegInfo { RegName = "Data", Comment = new RegAnnotation() { ViewType = RegViewType.Float, Annotation = "数据" } });
            ListenReg.Add("Unit", new RegInfo { RegName = "Unit", Comment = new RegAnnotation() { ViewType = RegViewType.String, Annotation = "单位" } });
            // With a null comm the four values still exist, but nothing updates them or the
            // connect state.
            if (comm != null)
            {
                Comm.ResponseInfos = new List<ResponseInfo>() { new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[2] { 0x0d, 0x0a } } };
                ConnectState = comm.ConnectState;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
                comm.DataReceived += Comm_DataReceived;
            }
        }

        public AWH(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {

        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            try
            {
                // Expects at least three comma-separated fields: "ST,GS,+  12.50kg" gives State
                // "ST", Model "GS", Data 12.5 and Unit "kg".
                string[] strs = e.ReceiveMsg.Trim().Split(',');
                ListenReg["State"].StringValue = strs[0];
                ListenReg["Model"].StringValue = strs[1];

                // The sign must be followed by at least one space, so "+12.5kg" matches nothing
                // and float.Parse("") throws. That, or a line with too few fields, is caught and
                // traced, and OnScanCompleted is skipped, though fields set earlier in the line
                // keep their new text.
                string tStr = Regex.Match(strs[2], "^[\\+\\-]\\s{1,}[0-9\\.]{1,}").Value;
                string dataUnit = strs[2].Substring(tStr.Length);
                ListenReg["Data"].Float = float.Parse(tStr.Replace(" ", ""));
                ListenReg["Unit"].StringValue = dataUnit;
                OnScanCompleted();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Reports success without sending anything to the scale.
            return true;
        }

    }
}
