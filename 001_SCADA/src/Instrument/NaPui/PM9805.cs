/*
 * Driver for the PM9805 power meter, read on demand. ReadResult builds a PM9805Request from the
 * device address and the Read function code, sends it, and waits for a 24-byte reply. It then
 * unpacks five floats into a PoweMeterReuslt. PM9805Request produces three command bytes followed
 * by a checksum byte.
 */
using SCADA.Comm;
using SCADA.Instrument.InstrumentType.Power;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using SCADA.Attr;
using System.IO.Ports;

namespace SCADA.Instrument.NaPui
{
    /// <summary>
    /// 纳普仪器 PM9805
    /// </summary>
    [DisplayName("纳普仪器 PM9805")]
    [Description("纳普 PM9805,默认串口通信,参数 9600,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One)]
    public class PM9805 : BaseInstrument
    {
        public PM9805(IComm commWay, int deviceAddress) : base(commWay, deviceAddress)
        {
        }

        /// <summary>
        /// Any para passed in is replaced by a fresh read request. No reply gives null; a reply of
        /// another length still returns the result object, with every reading at its default.
        /// </summary>
        public override InstrumentResponsePara ReadResult(InstrumentRequestPara para = null)
        {
            var resilt = new PoweMeterReuslt(this);
            para = new PM9805Request(DeviceAddress,PM9805FuntionTypes.Read);
            var response = Comm.ReadBytes(para.Encoding(), new ResponseInfo(ResponseType.Length) {Length = 24});
            if (response == null) return null;
            if (response.Count == 24)
            {
                // Each value is a 4-byte float at offsets 3, 7, 11, 15 and 19, decoded by
                // BitConverter in the host's byte order.
                resilt.Voltage = BitConverter.ToSingle(response.ToArray(), 3);
                resilt.Current = BitConverter.ToSingle(response.ToArray(), 7);
                resilt.Power = BitConverter.ToSingle(response.ToArray(), 11);
                resilt.Frequency = BitConverter.ToSingle(response.ToArray(), 15);
                resilt.PoweFactor = BitConverter.ToSingle(response.ToArray(), 19);
            }
            return resilt;
        }
    }
    public class PM9805Request : InstrumentRequestPara
    {
        private PM9805FuntionTypes _funtion;
        private int _deviceAddress;

        public PM9805Request(int deviceAddress, PM9805FuntionTypes fun)
        {
            _deviceAddress = deviceAddress;
            _funtion = fun;
        }

        public override List<byte> Encoding()
        {
            List<byte> requestData = new List<byte>()
            {
                (byte) _funtion, (byte) _deviceAddress, 0x10


            };
            // The checksum of the three command bytes is formatted with X2 and parsed back in base
            // 16, which accepts the 0x prefix, then appended as the final byte.
            var check = ScadaExtersion.CheckSum(requestData, 0, int.MaxValue).ToString("X2");
            requestData.Add(Convert.ToByte("0x" + check, 16));
            return requestData;
        }

    }
}
