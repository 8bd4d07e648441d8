/*
 * Driver for a PRO spring tester polled over its connection. Each OnScan sends the fixed
 * PRORequest frame and waits for a reply ending in 0x0D 0x0A. It decodes two fixed-width text
 * fields into the force and stroke registers and into LastPoint. ReadResult returns null.
 */
using SCADA.Comm;
using SCADA.Attr;
using SCADA.Drive;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace SCADA.Instrument.JISC
{
    [DisplayName("PRO(JSIC)")]
    [Description("此协议支持 JSIC PRO系列弹簧测试仪,默认参数 9600,N,8,1,地址是2")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One)]
    public class PRO : BaseInstrument
    {
        /// <summary>
        /// A null or empty address becomes 0; any other text must parse as an int.
        /// </summary>
        public PRO(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public PointF LastPoint { get; set; }

        public PRO(IComm comm, int address) : base(comm, address)
        {
            ListenReg.Add("行程", new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Float, Unit = "mm"}, RegName = "行程" });
            ListenReg.Add("弹力", new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Float, Unit = "gf" }, RegName = "弹力" });
        }

        #region method

        protected override bool OnScan()
        {
            if (Comm.ConnectState == ConnectStates.Connected)
            {
                var data = new PRORequest().Encoding();
                // Only a reply of exactly 22 bytes is decoded: ASCII characters 0–7 hold the force
                // and 10–17 the stroke. Any other length, or no connection, returns false.
                var re = Comm.ReadBytes(data, new ResponseInfo(ResponseType.EndFlag) {EndFlags = new byte[] {0x0D, 0x0A}});
                if (re?.Count == 22)
                {
                    var Response = re.ToArray();
                    var force=  float.Parse(Encoding.ASCII.GetString(Response, 0, 8));
                    var stroke = float.Parse(Encoding.ASCII.GetString(Response, 10, 8));
                    ListenReg["弹力"].Float = force;
                    ListenReg["行程"].Float = stroke;
                    // X is the stroke and Y the force.
                    LastPoint = new PointF(stroke,force);
                    return true;
                }
            }
            return false;
        }
        #endregion method

        public override InstrumentResponsePara ReadResult(InstrumentRequestPara para = null)
        {
            return null;
        }
    }

    public class PRORequest : InstrumentRequestPara

    {
        public override List<byte> Encoding()
        {
                // Returns the same fixed frame on every call, ending with the two bytes the scan
                // waits for as its end flag.
                return new List<byte>() { 0x30,0x31,0x52,0x45,0x46,0x44, 0x0d,0x0a };
        }
    }
}
