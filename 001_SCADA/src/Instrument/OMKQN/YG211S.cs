/*
 * Receives 262-byte frames from a YG211S/YG212S tester and checks the 0x55 0xAA trailer. It then
 * raises OnParaReceived with a pass/fail result and a 250-point waveform. Start sends the single
 * byte 0x98, and ConnectState follows the comm's through a subscribed event.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Instrument;
using SCADA.Instrument.OMKQN;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace SCADA.Instrument.OMKQN
{
    [DisplayName("YG211S/YG212S")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.One)]
    [Description("此协议 YG211S/YG212S砸间测试仪,默认参数 9600,N,8,1,地址是2")]
    public class YG211S : BaseInstrument
    {
        public YG211S(IComm comm, int address) : base(comm, address)
        {
            comm.ResponseInfos = new System.Collections.Generic.List<ResponseInfo> { new ResponseInfo(ResponseType.Length) { Length = 262 } };
            // Keeps this instrument's ConnectState in step with the comm's; the handler reads the
            // state from the sender.
            Comm.ConnectStateChanged += Comm_ConnectStateChanged;
        }

        void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = ((IComm)sender).ConnectState;
        }

        public YG211S(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        protected override void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            YG211SResultResponse resultResponse = new YG211SResultResponse(this);
            try
            {
                if (e.ReceivedData?.Count == 262)
                {
                    // The trailer sits at indices 260 and 261, the last two bytes. Byte 255 equal
                    // to 0x65 means OK, and any other value means NG.
                    if (e.ReceivedData[0x104] == 0x55 && e.ReceivedData[0x105] == 0xaa)
                    {
                        resultResponse.Resutl = e.ReceivedData[0xFF] == 0x65 ? MeasureResult.OK : MeasureResult.NG;
                        // Bytes 5 to 254 become points whose X is the sample index (0 to 249) and
                        // whose Y is the byte value (0 to 255).
                        resultResponse.Wave = e.ReceivedData.Skip(5).Take(250).Select((t, index) => new Point(index, t)).ToList();
                    }
                    else
                    {
                        resultResponse.ErrorMsg = $"结尾代码不正确,正确的结尾是 0x55,0xaa 收到的结尾是 {e.ReceivedData[0x104]:X2},{e.ReceivedData[0x105]:X2}";
                    }

                }
                else
                {
                    resultResponse.ErrorMsg = $"结果不到262字节";
                }
            }
            catch (Exception ex)
            {
                resultResponse.ErrorMsg = ex.Message;
            }

            OnParaReceived(resultResponse);
        }
        protected override void OnParaReceived<T>(T parameter)
        {
            base.OnParaReceived(parameter);
        }
        public override bool Start(InstrumentRequestPara para = null)
        {
            // Returns SendBytes' result for the single command byte; the measurement itself
            // arrives later through Comm_DataReceived.
            return Comm.SendBytes(new List<byte>() { 0x98 });
        }
    }

}
