/*
 * Runs the IQT1 RFID driver and the Rokae robot driver against scripted Peer replies. Iqt1
 * emulates a reader with one tag. It validates each request's checksum and optional address, then
 * serves the version, the tag ID, or word reads and writes from a shared byte array, so written
 * data reads back. The Rokae tests check the joint values, and check that a silent robot never
 * completes a scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SCADA.RFID.PEPPERL_FUCHS;
using SCADA.Robot;
using Xunit;

namespace SCADA.Tests.Instruments
{
    public class RfidRobotTests
    {
        /// <summary>
        /// IQT1 reader with a tag in range: ASCII command, sum checksum, ETX; answers "0" + data + checksum + ETX.
        /// </summary>
        static byte[] Iqt1(byte[] q, byte[] tagId, byte[] memory, string address)
        {
            // Wraps the data as '0' (0x30), then the data, then the 8-bit sum of both, then ETX.
            byte[] Answer(IEnumerable<byte> data)
            {
                var r = new List<byte> { 0x30 };
                r.AddRange(data);
                r.Add(r.Aggregate((byte)0, (s, b) => (byte)(s + b)));
                r.Add(0x03);
                return r.ToArray();
            }
            // A request must end in ETX preceded by the 8-bit sum of all earlier bytes; otherwise
            // the fixed three-byte error answer is returned.
            if (q.Length < 4 || q[q.Length - 1] != 0x03 || q[q.Length - 2] != q.Take(q.Length - 2).Aggregate((byte)0, (s, b) => (byte)(s + b)))
                return new byte[] { 0x34, 0x34, 0x03 };
            string cmd = Encoding.ASCII.GetString(q, 0, 2);
            if (address != null && Encoding.ASCII.GetString(q, 2, 2) != address) return null;
            // Dropping the two address characters lets the parsing below use the same offsets with
            // and without an address.
            if (address != null) q = q.Take(2).Concat(q.Skip(4)).ToArray();
            if (cmd == "VE") return Answer(Encoding.ASCII.GetBytes("\r\nIQT1-FP-R4-V1\r\n150734\r\nSW20\r\n2021-03-01"));
            if (cmd == "SF") return Answer(tagId);
            // Read and write requests carry a 4-digit hex word address and a 2-digit hex word
            // count. Each word is 4 bytes of memory, so the 64-byte array holds 16 words.
            int word = Convert.ToInt32(Encoding.ASCII.GetString(q, 2, 4), 16), count = Convert.ToInt32(Encoding.ASCII.GetString(q, 6, 2), 16);
            if (cmd == "SR") return Answer(memory.Skip(word * 4).Take(count * 4));
            // A write copies the count * 4 data bytes that follow the count into memory and
            // answers with no data.
            Array.Copy(q, 8, memory, word * 4, count * 4);
            return Answer(new byte[0]);
        }

        [Theory]
        [InlineData(0, null)]
        [InlineData(5, "05")]
        public void IQT1ReadsVersionAndIdAndWritesUserDataThatReadsBack(int address, string addressText)
        {
            var memory = new byte[64];
            using (var peer = new Peer())
            using (var rfid = new IQT1_X_R4_V1(peer.Comm, address) { ContainAddress = addressText != null })
            {
                peer.Reply = q => Iqt1(q, new byte[] { 0xE0, 0x04, 0x01, 0x50, 0x12, 0x34, 0x56, 0x78 }, memory, addressText);

                var version = rfid.ReadVersion<IQT1_X_R4_V1Version>();
                Assert.Equal("IQT1-FP-R4-V1", version.TypeCode);
                Assert.Equal("2021-03-01", version.Date);
                Assert.Equal("E004015012345678", rfid.ReadID());

                // Registers 3 and 4 are consecutive 4-byte words, so reading two registers from 3
                // returns both written values, including the negative one.
                Assert.True(rfid.WriteReg("3", 123456, -7));
                var regs = rfid.ReadNReg("3", 2);
                Assert.Equal(123456, regs["3"].Value);
                Assert.Equal(-7, regs["4"].Value);
            }
        }

        [Fact]
        public void RokaeFillsJointTorquesAndAngles()
        {
            using (var peer = new Peer())
            using (var robot = new Rokae(peer.Comm, 0))
            {
                peer.Text = q => q == "jnt_trq\r" ? "0.1,0.2,0.3,0.4,0.5,-0.6\r" : q == "jnt_pos\r" ? "10,20,30,40,50,-60.5\r" : null;
                robot.BeginListen(new List<string>(), 20);
                Assert.True(TestNet.WaitUntil(() => robot.ListenReg["J6Angle"].Double == -60.5, 4000));
                Assert.Equal(new[] { 0.1, 0.2, 0.3, 0.4, 0.5, -0.6 }, Enumerable.Range(1, 6).Select(i => robot.ListenReg[$"J{i}Torque"].Double));
                Assert.Equal(10, robot.ListenReg["J1Angle"].Double);
            }
        }

        [Fact]
        public void SilentRokaeCompletesNoScanAndStaysUnconnected()
        {
            int asked = 0, scans = 0;
            using (var peer = new Peer(100))
            using (var robot = new Rokae(peer.Comm, 0))
            {
                // Every request is counted but none is answered, so each one waits out the 100 ms
                // timeout.
                peer.Text = q => { asked++; return null; };
                robot.ScanCompleted += (s, e) => scans++;
                robot.BeginListen(new List<string>(), 20);
                // the fourth request comes after the first scan has ended
                Assert.True(TestNet.WaitUntil(() => asked >= 4, 4000));
                Assert.Equal(0, scans);
                Assert.Equal(SCADA.Comm.ConnectStates.UnConnect, robot.ConnectState);
            }
        }
    }
}
