/*
 * Drives a Mitsubishi FX3U PLC, using a serial handshake that raises the link to 115200 baud.
 * SendCmd runs TryConnectHand while a serial link is not connected. That method probes with ENQ
 * and falls back to 9600 after each miss. It then reads a value at address 3816, transforms it
 * with CaclBtl, writes the result to 3820 and sends a fixed frame. On ACK it switches to 115200
 * and marks the link connected. Until then, serial commands return a new FxMessage without
 * sending.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;

namespace SCADA.Drive.Mitsubishi.FX
{
    [DisplayName("三菱FX3U CPU")]
    [Description("三菱FX3U 通信,可以通过编程口,默认波特率9600,E,7,1")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, StopBits = System.IO.Ports.StopBits.One, Parity = System.IO.Ports.Parity.Even)]
    public class FX3U:FX3GA
    {
        /// <summary>
        /// A null or empty address maps to 0, and other text goes through int.Parse.
        /// </summary>
        public FX3U(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        protected override int MaxPackageWordLength { get; set; } = 112;

        public FX3U(IComm commWay, int address) : base(commWay, address)
        {
            // The port is reopened at 115200 at once. If the PLC is still at 9600, the ENQ probes
            // in TryConnectHand miss and fall back.
            if (Comm is SerialComm)
            {
                SetBtl(115200);
            }
        }
        /// <summary>
        /// CheckSum starts at index 1, so it covers everything after STX, including ETX.
        /// </summary>
        List<byte> CreateHandReadCommand(int address, int length)
        {
            string strCommand = "";
            strCommand += ((char)ASCII.STX);
            strCommand += "E";
            strCommand += "0";
            strCommand += "0";
            strCommand += address.ToString("X4");
            strCommand += length.ToString("X2");
            strCommand += ((char)ASCII.ETX);
            strCommand += (strCommand.CheckSum(1));
            return strCommand.ToByteList();
        }

        /// <summary>
        /// Uses the same layout as the read frame with "E10", and val is inserted as given before
        /// ETX.
        /// </summary>
        List<byte> CreateHandWriteCommand(int address, int length, string val)
        {
            string strCommand = "";
            strCommand += ((char)ASCII.STX);
            strCommand += "E";
            strCommand += "1";
            strCommand += "0";
            strCommand += address.ToString("X4");
            strCommand += length.ToString("X2");
            strCommand += val;
            strCommand += ((char)ASCII.ETX);
            strCommand += (strCommand.CheckSum(1));
            return strCommand.ToByteList();
        }

        /// <summary>
        /// The loop sends ENQ up to three times and expects one byte back. An ACK at 115200 means
        /// the link is already set up. An ACK at any other rate leaves the loop to run the
        /// handshake. After each miss it waits one second and reopens the port at 9600.
        /// </summary>
        void TryConnectHand()
        {
            int multIndex = 3;

            //如果PC 是连接到 PLC 是一个电脑,则直接返回
            while (multIndex > 0)
            {
                var state = this.Comm.ReadBytes(new List<byte> { (byte)ASCII.ENQ }, new ResponseInfo(ResponseType.Length)
                { Length = 1 })?[0];
                if (state == (byte)ASCII.ACK)
                {
                    if ((this.Comm as SerialComm).ComPort.BaudRate != 115200)
                    {
                        break;
                    }
                    this.ConnectState = ConnectStates.Connected;
                    return;
                }

                Thread.Sleep(1000);
                SetBtl(9600);
                multIndex--;
                // Without this return, the loop would end normally after the third miss and fall
                // through into the handshake. ConnectState stays unchanged.
                if (multIndex == 0)
                {
                    return;
                }
            }

            var hand1 = CreateHandReadCommand(3816, 4);
            var respond1 = this.Comm.ReadBytes(hand1, new List<ResponseInfo>()
            {
                new ResponseInfo(ResponseType.FlagAndKnownLength){ EndFlags = new byte[] { (byte)ASCII.ETX }, Length = 2 }
            });

            var firstByte1 = respond1?[0];
            if (firstByte1 == (byte)ASCII.STX)
            {
                // Characters 1 to 8 of the reply, right after STX, are taken as the hex text for
                // CaclBtl.
                string val = ScadaExtersion.ListToString(respond1).Substring(1, 8);
                string caclVal = CaclBtl(val);
                if (string.IsNullOrEmpty(caclVal))
                {
                    this.ConnectState = ConnectStates.Connected;
                    return;
                }
                var hand2 = CreateHandWriteCommand(3820, 4, caclVal);
                var respond2 = this.Comm.ReadBytes(hand2, new ResponseInfo(ResponseType.Length)
                { Length = 1 })?[0];
                // Any reply other than ACK, including none, ends the attempt. The next SendCmd
                // starts over.
                if (respond2 != (byte)ASCII.ACK)
                {
                    return;
                }

                // This fixed raw frame completes the handshake only on a one-byte ACK reply.
                var hand3 = new List<byte>();
                hand3.Add((byte)ASCII.STX);
                hand3.Add((byte)'A');
                hand3.Add((byte)'5');
                hand3.Add((byte)ASCII.ETX);
                hand3.Add((byte)'7');
                hand3.Add((byte)'9');
                var respond3 = this.Comm.ReadBytes(hand3, new ResponseInfo(ResponseType.Length)
                { Length = 1 })?[0];
                if (respond3 == (byte)ASCII.ACK)
                {
                    if (this.Comm is SerialComm)
                    {
                        SetBtl(115200);
                    }
                    this.ConnectState = ConnectStates.Connected;
                }
            }
        }
        /// <summary>
        /// Closes the serial port, sets the given rate with 7 data bits, even parity and one stop
        /// bit, then reopens it and clears the input buffer. Any exception is caught and ignored,
        /// so callers get no report of a failure.
        /// </summary>
        void SetBtl(int bandrate)
        {
            if (this.Comm is SerialComm serial)
            {
                try
                {
                    var com = serial.ComPort;
                    int respondTimeOut = serial.RespondTimeOut;
                    //修改三菱的波特率
                    com.Close();
                    com.BaudRate = bandrate;
                    com.Parity = System.IO.Ports.Parity.Even;
                    com.DataBits = 7;
                    com.StopBits = System.IO.Ports.StopBits.One;
                    com.Open();
                    com.DiscardInBuffer();
                    com.DiscardInBuffer();
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Parses eight hex digits as a 32-bit value and swaps the bytes within each 16-bit half.
        /// It combines the halves in both orders, rotates one combination left 2 bits, adds the
        /// other, rotates left 2 again and XORs with the second. The four bytes are then reversed
        /// and formatted as eight uppercase hex digits. Non-hex input throws from Convert.ToUInt32.
        /// </summary>
        string CaclBtl(string val)
        {
            uint dwReaded = Convert.ToUInt32(val, 16);
            UInt32 swapA;
            UInt32 swapB;
            UInt32 swapC;
            UInt32 swap32;


            swap32 = ((UInt32)(dwReaded >> 16)) & 0xFFFF;
            swapA = (UInt32)(swap32 >> 8) & 0x00FF;
            swapB = (UInt32)(swap32 << 8) & 0xFF00;
            swapC = swapA + swapB;
            swap32 = (UInt32)(dwReaded & 0xFFFF);
            swapA = (UInt32)(swap32 >> 8) & 0x00FF;
            swapB = (UInt32)(swap32 << 8) & 0xFF00;
            swapA = swapA + swapB;
            swapB = (UInt32)((swapC << 16) | swapA) & 0xFFFFFFFF;
            swapA = (UInt32)((swapA << 16) | swapC) & 0xFFFFFFFF;

            swapC = (UInt32)(swapB >> 30) & 0xFFFFFFFF;
            swapB = (UInt32)(swapB << 2) & 0xFFFFFFFF;
            swapC = (UInt32)(swapC | swapB) & 0xFFFFFFFF;

            swapC = (UInt32)(swapC + swapA) & 0xFFFFFFFF;

            swapB = (UInt32)(swapC >> 30) & 0xFFFFFFFF;
            swapC = (UInt32)(swapC << 2) & 0xFFFFFFFF;
            swapB = (UInt32)(swapC | swapB) & 0xFFFFFFFF;
            swapB = (UInt32)(swapB ^ swapA) & 0xFFFFFFFF;
            swapA = (UInt32)(swapB << 24) & 0xFF000000;
            swapC = (UInt32)(swapB << 8) & 0x00FF0000;
            //得到最终计算的字符串
            UInt32 wSwap = (swapB >> 8) & 0xFF00;
            UInt32 dSwap = (swapB >> 24) & 0x00FF;
            swapA = swapA + swapC + wSwap + dSwap;
            return swapA.ToString("X8");
        }

        /// <summary>
        /// The handshake is tried once per call. Non-serial channels skip both checks and always
        /// use the base path.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            if (this.ConnectState != ConnectStates.Connected && this.Comm is SerialComm)
            {
                TryConnectHand();
            }
            if (this.ConnectState != ConnectStates.Connected && this.Comm is SerialComm)
            {
                return new FxMessage(this, cmd.RegArea);
            }
            return base.SendCmd(cmd);
        }
    }
}
