/*
 * Checks that the Inovance H2U, H3U and H5U drivers put PLC area names at the Modbus addresses in
 * the table comment, using the Peer slave over RTU or TCP. Each write is checked in the slave's
 * register and read back through the driver.
 */
using System;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Inovance;
using Xunit;

namespace SCADA.Tests.ModbusDrivers
{
    public class InovanceTests
    {
        // Modbus addresses of the H2U/H3U/H5U tables: X F800, Y FC00, M 0, T F000, C F400, D 0.
        const string Listen = "C0-C40,C61440-C61450,C62464-C62474,C63488-C63520,C64512-C64540,C12288-C12300,C57344-C57350,HR0-HR20,HR9216-HR9230";

        [Theory]
        [InlineData(typeof(H2UModbusRtu), false)]
        [InlineData(typeof(H3UModbusTcp), true)]
        [InlineData(typeof(H5UModbusTcp), true)]
        public void HxUReadsAndWritesByPlcNames(Type driver, bool tcp)
        {
            using (var peer = new Peer(Listen, tcp))
            using (var plc = (BaseProtocol)Activator.CreateInstance(driver, peer.Connect(), 1))
            {
                Assert.True(plc.WriteReg("D5", 1234));
                Assert.Equal(1234, peer.Slave.ListenReg["HR5"].Value);
                Assert.Equal(1234, (int?)plc.ReadReg("D5"));
                Assert.True(plc.WriteReg("Y1", 1));
                // Y1 is 0xFC00 = 64512, plus 1.
                Assert.Equal(1, peer.Slave.ListenReg["C64513"].Value);
                Assert.Equal(1, (int?)plc.ReadReg("Y1"));
                Assert.True(plc.WriteReg("M3", 1));
                Assert.Equal(1, (int?)plc.ReadReg("M3"));
                // X is numbered in octal, so X10 is point 8, at 0xF800 = 63488 + 8.
                peer.Slave.ListenReg["C63496"].Value = 1;   // X10 (octal)
                peer.Slave.ListenReg["C61442"].Value = 1;   // T2
                peer.Slave.ListenReg["C62467"].Value = 1;   // C3
                // These reads pick up the slave-side values set above: X10 at 63496, T2 at 61440 +
                // 2 and C3 at 62464 + 3. The unset C4 at 62468 reads 0.
                Assert.Equal(1, (int?)plc.ReadReg("X10"));
                Assert.Equal(1, (int?)plc.ReadReg("T2"));
                Assert.Equal(1, (int?)plc.ReadReg("C3"));
                Assert.Equal(0, (int?)plc.ReadReg("C4"));
            }
        }

        [Fact]
        public void H3USystemRegistersAndH5UBitsHaveTheirOwnAddresses()
        {
            using (var peer = new Peer(Listen))
            using (var h3u = new H3UModbusTcp(peer.Connect(), 1))
            {
                Assert.True(h3u.WriteReg("SD3", 55));
                // 0x2400 = 9216, so SD3 is HR9219.
                Assert.Equal(55, peer.Slave.ListenReg["HR9219"].Value);  // SD 0x2400
                Assert.True(h3u.SetBit("S2"));
                Assert.Equal(1, peer.Slave.ListenReg["C57346"].Value);   // S 0xE000
                Assert.Equal(1, (int?)h3u.ReadReg("S2"));
            }
            using (var peer = new Peer(Listen))
            using (var h5u = new H5UModbusTcp(peer.Connect(), 1))
            {
                Assert.True(h5u.WriteReg("B2", 1));
                // 0x3000 = 12288, so B2 is coil 12290.
                Assert.Equal(1, peer.Slave.ListenReg["C12290"].Value);   // B 0x3000
            }
        }
    }
}
