/*
 * Driver for a flow and speed meter polled over its connection. Each OnScan sends a single request
 * byte, reads a 25-byte reply and verifies its trailing checksum. It then decodes fields whose hex
 * digits are read as decimal digits into the six inherited properties, and copies them into the
 * matching registers marked Good. FailCnt counts failed polls and is reset by a good one; after
 * enough empty replies every register is marked Bad and the device UnConnect.
 */
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using SCADA.Attr;
using System.ComponentModel;

namespace SCADA.Instrument.WenLingSanJia
{
    /// <summary>
    /// 温岭三佳智能测量仪
    /// </summary>
    [DisplayName("三佳智能型流量转速测量仪")]
    [Description("温岭三佳智能流量转速测量仪,默认串口通信,参数 2400,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 2400, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One)]
    public class FlowAndRpmMetter : BaseFlowAndRpmMeter
    {
        public FlowAndRpmMetter(IComm comm, int addr) : base(comm, addr)
        {
        }

        public FlowAndRpmMetter(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }

        protected override bool OnScan()
        {
            if (Comm?.State == CommWayState.Good)
            {
                var result = Comm.ReadBytes(new List<byte>() {0x55}, new ResponseInfo(ResponseType.Length)
                {
                    Length = 25
                });
                // Any non-empty reply is decoded, whatever its length; the last byte must equal
                // the checksum of all the bytes before it.
                if (result?.Count>0)
                {
                    if(result.Take(result.Count-1).CheckSum(0,int.MaxValue) == result[result.Count-1])
                    {
                        // Each byte's two hex digits are read as decimal digits: bytes 0x50 0x00
                        // give "5000", so 50.00, and Rpm bytes 0x01 0x45 0x00 give 14500 / 10 =
                        // 1450.0.
                        Frequncy = int.Parse(result.Skip(1).Take(2).ByteToHexStr().Replace(" ", "")) / 100.0;
                        Rpm = int.Parse(result.Skip(3).Take(3).ByteToHexStr().Replace(" ", "")) / 10.0;

                        // Rotor frequency, flow and flow frequency carry their own decimal-place
                        // count in the byte after their three digit bytes: digits 0x01 0x23 0x45
                        // followed by 0x02 give 12345 / 10^2 = 123.45.
                        RotorFrequency = (int.Parse(result.Skip(6).Take(3).ByteToHexStr().Replace(" ", "")) / 1.0) / Math.Pow(10.0, int.Parse(result.Skip(9).Take(1).ByteToHexStr()));
                        SlipRatio = int.Parse(result.Skip(10).Take(2).ByteToHexStr().Replace(" ", "")) / 10.0;

                        Flow = (int.Parse(result.Skip(12).Take(3).ByteToHexStr().Replace(" ", "")) / 1.0) / Math.Pow(10.0, int.Parse(result.Skip(15).Take(1).ByteToHexStr()));
                        FlowFrequency = (int.Parse(result.Skip(16).Take(3).ByteToHexStr().Replace(" ", "")) / 1.0) / Math.Pow(10.0, int.Parse(result.Skip(19).Take(1).ByteToHexStr()));

                        ListenReg["Frequency"].Double = Frequncy;
                        ListenReg["Frequency"].State = RegState.Good;
                        ListenReg["Frequency"].LastUpdateTime = DateTime.Now;
                        ListenReg["Rpm"].Double = Rpm;
                        ListenReg["Rpm"].State = RegState.Good;
                        ListenReg["Rpm"].LastUpdateTime = DateTime.Now;
                        ListenReg["SlipRatio"].Double = SlipRatio;
                        ListenReg["SlipRatio"].State = RegState.Good;
                        ListenReg["SlipRatio"].LastUpdateTime = DateTime.Now;
                        ListenReg["RotorFrequency"].Double = RotorFrequency;
                        ListenReg["RotorFrequency"].State = RegState.Good;
                        ListenReg["RotorFrequency"].LastUpdateTime = DateTime.Now;
                        ListenReg["Flow"].Double = Flow;
                        ListenReg["Flow"].State = RegState.Good;
                        ListenReg["Flow"].LastUpdateTime = DateTime.Now; 
                        ListenReg["FlowFrequency"].Double = FlowFrequency;
                        ListenReg["FlowFrequency"].State = RegState.Good;
                        ListenReg["FlowFrequency"].LastUpdateTime = DateTime.Now;
                        // A decoded frame marks the device connected and clears the failure count.
                        ConnectState = ConnectStates.Connected;
                        FailCnt = 0;
                        return true;
                    }
                    // A checksum mismatch counts as a failure but leaves register states
                    // unchanged.
                    ScadaExtersion.PrintDebugLine($"{GetType()} 和校验错误");
                    FailCnt++;
                }
                else
                {
                    FailCnt++;
                    // Registers go Bad only from this empty-reply branch, once FailCnt passes 10;
                    // FailCnt is not reset here, so each further empty reply repeats the marking.
                    // A poll while Comm is missing or not Good returns false without counting.
                    if (FailCnt>10)
                    {
                        ScadaExtersion.PrintDebugLine($"{GetType()} 没有收到数据");
                        ListenReg["Frequency"].State = RegState.Bad;
                        ListenReg["Rpm"].State = RegState.Bad;
                        ListenReg["SlipRatio"].State = RegState.Bad;
                        ListenReg["RotorFrequency"].State = RegState.Bad;
                        ListenReg["Flow"].State = RegState.Bad;
                        ListenReg["FlowFrequency"].State = RegState.Bad;
                        ConnectState = ConnectStates.UnConnect;
                        return false;
                    }
                }
            }
            return false;
        }

        #region property

        private int FailCnt { get; set; }
        #endregion property
    }
}
