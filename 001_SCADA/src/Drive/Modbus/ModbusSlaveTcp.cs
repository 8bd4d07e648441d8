/*
 * Modbus TCP slave that reuses the RTU request handling. Each request's six-byte header is split
 * off. The unit id and PDU get a CRC appended so ExcuteCmd can treat them as an RTU frame. The RTU
 * reply loses its CRC and gets the request header back with a new length.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SCADA.Drive.Modbus
{
    [Company("莫迪康(Modicon)"), DisplayName("ModbusTcp(从站)"), Description("ModbusTcp从站通信 地址范围:000001~065536、100001~165536、400001~465536、300001~365536、")]
    [DefaultCommWay(typeof(TcpServerComm), Port = 502)]
    public class ModbusSlaveTcp : ModbusSlaveRtu
    {
        /// <summary>
        /// The base receives null so it neither installs RTU framing nor subscribes its handler;
        /// Comm is assigned afterwards.
        /// </summary>
        public ModbusSlaveTcp(IComm comm, int address = 1) : base(null, address)
        {
            Comm = comm;
            TargetDevice = "ModbusSlaveTcp";
            CodeType = CodeType.Bin;
            if (comm != null)
            {
                comm.ResponseInfos = new List<ResponseInfo>()
                {
                    new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        // The six header bytes are read first, then data[5], the low byte of the
                        // header's length field, gives how many bytes follow.
                        Length=6,
                        ComputeLengthFromData=(data)=>
                        {
                            return data[5];
                        }
                    }
                };
                comm.DataReceived += Comm_DataReceived;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            }
        }
        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            this.ConnectState = Comm.ConnectState;
        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            // Bytes 0 to 5 are the header; the rest, unit id first, becomes the RTU-style frame,
            // with the unit id acting as device address.
            var bytes = e.ReceivedData.Take(6).ToList();
            var message = e.ReceivedData.Skip(6).ToList();
            message.AddRange(BitConverter.GetBytes((ushort)message.CheckCRC(65535, 0, int.MaxValue)));
            BaseCmd responseCmd = ExcuteCmd(message);
            if (responseCmd != null)
            {
                var bresponse = responseCmd.Encoding();
                // The length is the reply without its CRC. For example, a read of 2 holding
                // registers gives unit, 0x03, 0x04 and four data bytes, so 7. The transaction id,
                // protocol id and the length's high byte are copied from the request.
                bytes[5] = (byte)(bresponse.Count - 2);
                bytes.AddRange(bresponse.Take(bytes[5]));
                Comm?.SendBytes(bytes);
            }

        }

        public ModbusSlaveTcp(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address)) { }

        /// <summary>
        /// Both handlers are detached before base disposal so the channel stops calling into a
        /// disposed driver.
        /// </summary>
        public override void Dispose()
        {
            if (Comm != null)
            {
                Comm.DataReceived -= Comm_DataReceived;
                Comm.ConnectStateChanged -= Comm_ConnectStateChanged;
            }
            base.Dispose();
        }
    }
}
