/*
 * Driver for a ShinKO scale whose readings come in through DataReceived rather than a scan
 * request. The constructor tells the connection to split frames at 0x0D 0x0A and subscribes to its
 * data and connection events. Each received frame is parsed into the Data, Unit and State
 * registers, after which scan-completed and data-received notifications are raised.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Instrument.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;

namespace SCADA.Instrument.ShinKO
{
    [DisplayName("日本新光(ShinKO)")]
    [Description("此协议支持日本新光,默认参数1200,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), BaudRate = 1200, Parity = Parity.None, DataBits = 8, StopBits = StopBits.One)]
    public class ShinKoScale : BaseScale
    {
        public ShinKoScale(IComm comm, int addr) : base(comm, addr)
        {
            Comm = comm;
            DeviceAddress = addr;
            // With a null connection the device is left unsubscribed and its ConnectState is not
            // copied.
            if (comm != null)
            {
                comm.ResponseInfos = new List<ResponseInfo>()
                {
                    new ResponseInfo(ResponseType.EndFlag) {EndFlags = new byte[] {0x0D,0x0A}}
                };
                ConnectState = comm.ConnectState;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
                comm.DataReceived += Comm_DataReceived;
            }
        }

        public ShinKoScale(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            try
            {
                var tmp = e.ReceiveMsg.Trim();
                // The trimmed text is sliced from its end: the last two characters are the state,
                // the two before them the unit, and the rest the value. For example, "12.3456XXYY"
                // yields 12.3456, stored rounded to 12.35, with unit XX and state YY.
                var data = float.Parse(tmp.Substring(0, tmp.Length - 4));
                var unit = tmp.Substring(tmp.Length - 4, 2);
                var state = tmp.Substring(tmp.Length - 2, 2);
                ListenReg["State"].StringValue = state;
                ListenReg["Data"].Float = (float) Math.Round(data,2);
                ListenReg["Unit"].StringValue = unit;
                OnScanCompleted();
                OnDataReceived();
            }
            catch (Exception ee)
            {
                // A frame that is too short or not numeric fails before any register is written,
                // so it is only traced and no notification is raised.
                Trace.WriteLine(ee.ToString());
            }
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return true;
        }
    }
}
