/*
 * Drives a 24-lock smart cabinet over a serial link. The constructor registers Lock1 to Lock24 in
 * ListenReg. OnScan polls every lock state in one request and unpacks the reply bits into those
 * registers, while WriteReg sends a command for a single lock. Both requests use the same frame: a
 * four-byte prefix, four command bytes, their XOR byte and a four-byte end marker. That end marker
 * also tells Comm.ReadBytes where the reply stops. Each method sets ConnectState according to
 * whether any reply came back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.DZJK
{
    /// <summary>
    /// 智能柜电子锁
    /// </summary>
    ///命令格式：DZJK   ＋  命令  ＋  BCC   ＋  OVER
    /// BCC :命令字节异或 “XOR运算”
    [DisplayName("智能柜电子锁(DZJK)")]
    [Description("此协议支持智能柜电子锁,默认参数9600,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One)]
    public class DZJK : BaseDevice
    {
        public DZJK(IComm comm, int addr)
        {
            Comm = comm;
            DeviceAddress = addr;

            // One RegArea instance is shared by all 24 registers. Each RegInfo's Address is its
            // 1-based lock number, which WriteReg later sends as the lock byte.
            var area = new RegArea() { AreaName = "Lock", AddressType = AddressType.DEC, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit };

            for (var i = 0; i < 24; i++)
            {
                ListenReg.Add($"Lock{i + 1}", new RegInfo()
                {
                    Protocol = this,
                    RegArea = area,
                    AreaName = area.AreaName,
                    RegName = $"Lock{i + 1}",
                    Comment = new RegAnnotation() { ViewType = RegViewType.Default, Annotation = $"锁{i + 1}", },
                    Address = i + 1
                });
            }
        }

        /// <summary>
        /// A null or empty address string selects device 0. Any other text must parse as an
        /// integer, or int.Parse throws.
        /// </summary>
        public DZJK(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {

        }

        protected override bool OnScan()
        {
			// Only the low 8 bits of DeviceAddress fit in the station byte.
			var code = new List<byte> { 0xB1, (byte)DeviceAddress, 0, 0x33 };
			// The checksum is taken before it is appended, so it covers only these four command
			// bytes and not the prefix or the end marker.
			var crc = code.CheckXOR(0, int.MaxValue);
			var end = new byte[] { 79, 86, 69, 82 };
			code.Add(crc);

			var msg = new List<byte> { 68, 90, 75, 74 };
			msg.AddRange(code);
			msg.AddRange(end);

			// The end marker doubles as the reply terminator, so the read completes when those
			// four bytes arrive.
			var rtnBytes = Comm.ReadBytes(msg, new ResponseInfo(ResponseType.EndFlag) { EndFlags = end });

            if (rtnBytes != null)
            {
                // Reply bytes are taken in reverse order: byte 8 feeds Lock1 to Lock8, byte 7
                // feeds Lock9 to Lock16 and byte 6 feeds Lock17 to Lock24. The reply must
                // therefore hold at least nine bytes.
                var totalCount = new List<byte> { rtnBytes[8], rtnBytes[7], rtnBytes[6] };

                for (int i = 0; i < totalCount.Count; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // Bit j of group i sets lock i*8+j+1. For example, byte 8 = 0x05 gives
                        // Lock1 = 1, Lock2 = 0 and Lock3 = 1.
                        ListenReg[$"Lock{i * 8 + j + 1}"].Value = (totalCount[i] >> j) & 0X1;
                    }
                }
                ConnectState = ConnectStates.Connected;
                return true;
            }
            else
            {
                ConnectState = ConnectStates.UnConnect;

                return false;
            }
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // regName must be one of the Lock1 to Lock24 keys, and its Address (1 to 24) becomes
            // the lock byte.
            var lock_addr = ListenReg[regName].Address;
			// Only @params[0] is used: a value of 1 sends 0x11, any other value sends 0, and an
			// empty array throws.
			var code = new List<byte> { 0xA1, (byte)DeviceAddress, (byte)lock_addr, (byte)(@params[0] == 1 ? 0x10 + 0x01 : 0) };

			var crc = code.CheckXOR(0, int.MaxValue);
			var end = new byte[] { 79, 86, 69, 82 };
			code.Add(crc);

			var msg = new List<byte> { 68, 90, 75, 74 };
			msg.AddRange(code);
			msg.AddRange(end);

			var rtnBytes = Comm.ReadBytes(msg, new ResponseInfo(ResponseType.EndFlag) { EndFlags = end });

            // Any reply at all counts as success; its contents are not inspected.
            if (rtnBytes != null)
            {
                ConnectState = ConnectStates.Connected;

                return true;
            }
            else
            {
                ConnectState = ConnectStates.UnConnect;

                return false;
            }
        }

    }
}
