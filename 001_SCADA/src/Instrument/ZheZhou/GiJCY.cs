/*
 * Driver for an electrical-parameter tester with an asynchronous request/reply cycle. OnScan only
 * sends a two-byte request, and the connection is told to cut replies at 14 bytes.
 * Comm_DataReceived decodes each frame into the Voltage, Apms, Rpm and Power registers and raises
 * scan-completed. Connection state follows the connection's ConnectStateChanged event.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
namespace SCADA.Instrument.ZheZhou
{
    [DisplayName("泽州电子(GiJCY)")]
    [Description("此协议支持广州泽州电参数检测仪,默认参数57600,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), BaudRate = 57600, Parity = Parity.None, DataBits = 8, StopBits = StopBits.One)]
    public class GiJCY : BaseDevice
    {
        /// <summary>
        /// The address text is ignored; this overload always uses address 0.
        /// </summary>
        public GiJCY(IComm comm, string addr) : this(comm, 0) { }

        public GiJCY(IComm comm, int addr)
        {
            Comm = comm;
            DeviceAddress = addr;
            #region RegMap
            ListenReg.Add("Voltage", new RegInfo()
            {
                RegName = "Voltage",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "电压"
                }
            });
            ListenReg.Add("Apms", new RegInfo()
            {
                RegName = "Apms",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "电流"
                }
            });
            ListenReg.Add("Power", new RegInfo()
            {
                RegName = "Power",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "功率"
                }
            });
            ListenReg.Add("Rpm", new RegInfo()
            {
                RegName = "Rpm",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Default,
                    Annotation = "转速"
                }
            });
            #endregion RegMap
            // Without a connection no frame length is set and no handlers are attached, so the
            // registers are never updated.
            if (comm != null)
            {

                comm.ResponseInfos = new List<ResponseInfo>()
                {
                    new ResponseInfo(ResponseType.Length) {Length = 14}
                };
                ConnectState = comm.ConnectState;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
                comm.DataReceived += Comm_DataReceived;

            }
        }

        #region method
        protected override bool OnScan()
        {
            if (Comm != null)
            {
                // The result only says whether the request was sent; readings arrive later through
                // Comm_DataReceived.
                return Comm.SendBytes(new List<byte>() { 0, 1 });
            }
            return base.OnScan();
        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            try
            {
                Trace.WriteLine("泽州电子:" + e.ReceivedData?.ListToString());
                string[] str = e.ReceiveMsg.Trim().Split(',');
                // Fields are big-endian from byte 1: bytes 1–2 are volts times 100, 3–4 amps times
                // 1000, 5–8 raw speed and 9–12 power times 100. For example, 0x56 0x22 gives 22050
                // / 100 = 220.50.
                ListenReg["Voltage"].Float = ((e.ReceivedData[1] << 8) + e.ReceivedData[2]) / 100f;
                ListenReg["Apms"].Float = ((e.ReceivedData[3] << 8) + e.ReceivedData[4]) / 1000f;
                ListenReg["Rpm"].Value = (e.ReceivedData[5] << 24) + (e.ReceivedData[6] << 16) + (e.ReceivedData[7] << 8) + e.ReceivedData[8];
                ListenReg["Power"].Float = ((e.ReceivedData[9] << 24) + (e.ReceivedData[10] << 16) + (e.ReceivedData[11] << 8) + e.ReceivedData[12]) / 100f;
                OnScanCompleted();
            }
            catch (Exception ee)
            {
                // A frame shorter than 13 bytes throws inside the try and is only traced.
                // Registers written before the failing index keep their new values, and
                // OnScanCompleted is not raised.
                Trace.WriteLine(ee.ToString());
            }
        }

        /// <summary>
        /// Every write is reported as successful without contacting the device.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return true;
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }

        private void Comm_Connected(object sender, EventArgs e)
        {

        }
        #endregion method
    }
}
