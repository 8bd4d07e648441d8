/*
 * Turns text received on a communication channel into barcode readings and publishes each one two
 * ways: through three listen registers (barcode text, running count, receive time) and through the
 * BarCodeReceived event. The constructor creates the registers and subscribes to the channel's
 * data and connection events. OnDataReceived then runs once per message. It updates the registers,
 * raises the event and bumps the count. In simulated mode, writing an object to the barcode
 * register is fed back through the same OnDataReceived path as if the device had sent it.
 */
using System;
using System.Collections.Generic;
using SCADA.Drive;
using System.Text;
using SCADA.Comm;
using SCADA.Attr;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Threading;
using System.Linq;

namespace SCADA.BarcodeReader
{
    [Company("扫码枪(BarcodeScanner)")]
    [DisplayName("普通读码枪")]
    [Description("此协议支持普通读码枪,一般以LR(0x0A)或者是 CR(0x0D)、LR(0x0A) 结尾")]
    public class BarcodeReader : BaseDevice
    {
        /// <summary>
        /// Keys into ListenReg for the three registers created in the constructor; the setter of
        /// LastBarcode and OnDataReceived look registers up by these keys.
        /// </summary>
        private const string BARCODE_NAME = "Barcode";
        private const string BARCODE_INDEX = "Index";
        private const string BARCODE_TIME = "DateTime";
        /// <summary>
        /// Running count of barcodes received, changed only through Interlocked.Increment, so the
        /// first barcode sets the Index register to 1.
        /// </summary>
        private int barcodeIndex;

        private string _lastBarcode;
        public string LastBarcode
        {
            get => _lastBarcode;
            // Every assignment also writes the text to the Barcode register and stamps the
            // DateTime register with the local time, formatted as in 2024-01-31 08:05:09.
            set
            {
                _lastBarcode = value;
                ListenReg[BARCODE_NAME].StringValue = value;
                ListenReg[BARCODE_TIME].StringValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        public string LastReceiveTime { get; set; }

        public event EventHandler<BarcodeReceivedEventArgs> BarCodeReceived;
        /// <summary>
        /// Passes straight through to the channel's response settings; reads give null and writes
        /// are dropped when no channel was supplied.
        /// </summary>
        public List<ResponseInfo> ResponseInfos { get => Comm?.ResponseInfos; set { if (Comm != null) { Comm.ResponseInfos = value; } } }

        public BarcodeReader(IComm comm, int address)
        {
            Comm = comm;
            DeviceAddress = address;
            // Registers are writable only in simulated mode; Simulated is read once here, so
            // changing it later does not change IsReadOnly.
            ListenReg.Add(BARCODE_NAME, new RegInfo() { RegName = BARCODE_NAME, Protocol = this, Comment = new RegAnnotation() { RegName = BARCODE_NAME, ViewType = RegViewType.String, Annotation = "条码", IsReadOnly = !Simulated } });
            ListenReg.Add(BARCODE_INDEX, new RegInfo() { RegName = BARCODE_INDEX, Protocol = this, Comment = new RegAnnotation() { RegName = BARCODE_INDEX, ViewType = RegViewType.Int32, Annotation = "序号", IsReadOnly = !Simulated } });
            ListenReg.Add(BARCODE_TIME, new RegInfo() { RegName = BARCODE_TIME, Protocol = this, Comment = new RegAnnotation() { RegName = BARCODE_TIME, ViewType = RegViewType.String, Annotation = "时间", IsReadOnly = !Simulated } });
            // Without a channel the reader never receives data and its ConnectState stays at its
            // default.
            if (Comm != null)
            {
                ConnectState = comm.ConnectState;
                comm.DataReceived += OnDataReceived;
                comm.ConnectStateChanged += OnConnectStateChanged;
            }
        }

        /// <summary>
        /// An empty or null address becomes 0; any other text goes through int.Parse, which throws
        /// on non-numeric input.
        /// </summary>
        public BarcodeReader(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        protected virtual void OnConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }

        protected virtual void OnDataReceived(object sender, DataReceivedEventArg e)
        {
            // Setting LastBarcode first means the registers already hold the new text and time
            // when event handlers run.
            LastBarcode = e.ReceiveMsg;
            OnBarcodeReceived(this, new BarcodeReceivedEventArgs()
            {
                TimeStamp = DateTime.Now,
                Barcode = LastBarcode,
                OriginalData = e.ReceivedData.ToList(),
                ResponseInfo = e.ResponseInfo
            });
            // The count is incremented only after handlers return, so a handler still sees the
            // previous index in the register.
            ListenReg[BARCODE_INDEX].Int32 = Interlocked.Increment(ref barcodeIndex);
        }

        protected virtual void OnBarcodeReceived(object sender, BarcodeReceivedEventArgs e)
        {
            BarCodeReceived?.Invoke(this, e);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return true;
        }

        public override ExecuteResult<bool> WriteObject(string regName, Encoding encoding, params object[] objs)
        {
            // In simulated mode, writing to the Barcode register turns the first object into bytes
            // with the given encoding and replays them through OnDataReceived with a null sender;
            // every other case returns true without doing anything.
            if (regName == BARCODE_NAME && Simulated)
            {
                OnDataReceived(null, new DataReceivedEventArg() { ReceivedData = encoding.GetBytes($"{objs[0]}").ToList() });
                return true;
            }
            return true;
        }
    }

    /// <summary>
    /// Carries one reading to BarCodeReceived subscribers. OnDataReceived fills TimeStamp, Barcode,
    /// OriginalData and ResponseInfo; DeviceId and User are left unset there.
    /// </summary>
    public class BarcodeReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 条码时间
        /// </summary>
        public DateTime TimeStamp { set; get; }
        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { set; get; }
        /// <summary>
        /// 设备接收的原始数据
        /// </summary>
        public List<byte> OriginalData { get; set; }
        /// <summary>
        /// 设备号
        /// </summary>
        public string DeviceId { set; get; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string User { set; get; }

        public ResponseInfo ResponseInfo { get; set; }

        public BarcodeReceivedEventArgs()
        {
        }
    }
}
