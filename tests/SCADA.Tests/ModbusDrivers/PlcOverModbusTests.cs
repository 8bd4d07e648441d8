/*
 * Each driver writes and reads through its own area names while the test checks the Modbus address
 * where the value landed. The theory rows carry each driver's expected Y1, M3 and D5 numbers,
 * worked from the bases in the constant's comment. The remaining tests cover areas only some
 * drivers have, plus the ASCII and MEMOBUS variants.
 */
using System;
using SCADA.Drive;
using SCADA.Drive.Delta;
using SCADA.Drive.XinJie;
using SCADA.Drive.Yaskawa;
using SCADA.Drive.Yaskawa.MemoBus;
using StandIns;
using Xunit;

namespace SCADA.Tests.ModbusDrivers
{
    /// <summary>
    /// PLC drivers that map their own area names onto Modbus addresses: the project's Modbus slave
    /// (RTU/TCP) or the Modbus ASCII stand-in is the PLC, and each value lands at the table's address.
    /// </summary>
    public class PlcOverModbusTests
    {
        // XinJie XD: M 0, Y 0x6000, T 0xA000, D 0, TD 0x8000, CD 0x9000, HTD 0xBC80.
        // Delta DVP: Y 1280, M 2048, D 4096; AH500/DVPES3: Y 40960, M 0, D 0.
        const string Listen = "C0-C10,C1280-C1290,C2048-C2060,C24576-C24580,C40960-C40970,HR0-HR10,HR4096-HR4110,HR32768-HR32770,HR36864-HR36870,HR48256-HR48260";

        [Theory]
        [InlineData(typeof(XinJieRtu), false, 24577, 3, 5)]
        [InlineData(typeof(XinJieTcp), true, 24577, 3, 5)]
        [InlineData(typeof(DVPRtu), false, 1281, 2051, 4101)]
        [InlineData(typeof(DVPTcp), true, 1281, 2051, 4101)]
        [InlineData(typeof(AH500), true, 40961, 3, 5)]
        [InlineData(typeof(DVPES3), true, 40961, 3, 5)]
        public void PlcNamesLandAtTheirModbusAddresses(Type driver, bool tcp, int y1, int m3, int d5)
        {
            using (var peer = new Peer(Listen, tcp))
            using (var plc = (BaseProtocol)Activator.CreateInstance(driver, peer.Connect(), 1))
            {
                Assert.True(plc.WriteReg("D5", 1234));
                Assert.Equal(1234, peer.Slave.ListenReg["HR" + d5].Value);
                Assert.Equal(1234, (int?)plc.ReadReg("D5"));
                Assert.True(plc.SetBit("Y1"));
                Assert.Equal(1, peer.Slave.ListenReg["C" + y1].Value);
                Assert.Equal(1, (int?)plc.ReadReg("Y1"));
                Assert.True(plc.WriteReg("M3", 1));
                Assert.Equal(1, peer.Slave.ListenReg["C" + m3].Value);
                // ResetBit clears the M3 that WriteReg set, so reading 0 back shows the reset
                // reached the slave.
                Assert.True(plc.ResetBit("M3"));
                Assert.Equal(0, (int?)plc.ReadReg("M3"));
            }
        }

        [Fact]
        public void AhSpecialRelaysAreCoilsFrom16384()
        {
            using (var peer = new Peer("C16384-C16390"))
            using (var plc = new AH500(peer.Connect(), 1))
            {
                Assert.True(plc.SetBit("SM3"));
                // SM3 is coil 16384 + 3 = 16387.
                Assert.Equal(1, peer.Slave.ListenReg["C16387"].Value);
                Assert.Equal(1, (int?)plc.ReadReg("SM3"));
            }
        }

        [Fact]
        public void XinJieTimerAndCounterValuesHaveTheirOwnRegisters()
        {
            using (var peer = new Peer(Listen))
            using (var plc = new XinJieTcp(peer.Connect(), 1))
            {
                Assert.True(plc.WriteReg("TD2", 11));
                Assert.True(plc.WriteReg("CD2", 22));
                // TD2 is 0x8000 = 32768 + 2 and CD2 is 0x9000 = 36864 + 2.
                Assert.Equal(11, peer.Slave.ListenReg["HR32770"].Value);
                Assert.Equal(22, peer.Slave.ListenReg["HR36866"].Value);
                Assert.True(plc.WriteReg("HTD3", 33));
                // HTD3 is 0xBC80 = 48256 + 3 = 48259.
                Assert.Equal(33, peer.Slave.ListenReg["HR48259"].Value);
                peer.Slave.ListenReg["C40967"].Value = 1;            // T7 at 0xA000, not SM's 0x9000
                Assert.Equal(1, (int?)plc.ReadReg("T7"));
            }
        }

        [Fact]
        public void AsciiPlcsReadAndWriteThroughAsciiStandIn()
        {
            using (var device = new ModbusAsciiStandIn())
            using (var dvp = new DVP(TestNet.Comm(device.Port), 1))
            {
                Assert.True(dvp.WriteReg("D5", 321));
                // Over ASCII, D5 and M3 sit at the same 4101 and 2051 as with DVPRtu and DVPTcp.
                Assert.Equal(321, device.Holding[4101]);
                Assert.True(dvp.SetBit("M3"));
                Assert.True(device.Coils[2051]);
                device.Inputs[1024 + 9] = true;                      // X11 (octal)
                Assert.Equal(1, (int?)dvp.ReadReg("X11"));
                Assert.Equal(321, (int?)dvp.ReadReg("D5"));
            }
            using (var device = new ModbusAsciiStandIn())
            using (var xj = new XinJieASCII(TestNet.Comm(device.Port), 1))
            {
                Assert.True(xj.WriteReg("D7", 77));
                Assert.Equal(77, device.Holding[7]);
                Assert.True(xj.WriteReg("Y2", 1));
                // The XinJie ASCII driver keeps the XD table, so Y2 is coil 0x6000 + 2.
                Assert.True(device.Coils[0x6002]);
                Assert.Equal(77, (int?)xj.ReadReg("D7"));
            }
        }

        [Fact]
        public void MemobusRtuAndAsciiReachHoldingCoilsAndInputRegisters()
        {
            using (var peer = new Peer("C0-C40,HR0-HR20,IR0-IR10", false))
            using (var rtu = new MemobusRtu(peer.Connect(), 1))
            {
                Assert.True(rtu.WriteReg("MW00010", 321));
                Assert.Equal(321, peer.Slave.ListenReg["HR10"].Value);
                Assert.Equal(321, (int?)rtu.ReadReg("MW00010"));
                Assert.True(rtu.SetBit("MB00012"));               // word 1, bit 2
                // Word 1, bit 2 is coil 1 * 16 + 2 = 18, so MB bits count 16 per word.
                Assert.Equal(1, peer.Slave.ListenReg["C18"].Value);
                peer.Slave.ListenReg["IR5"].Value = 99;
                // IW names map to input registers, so IR5 set on the slave reads back through
                // IW00005.
                Assert.Equal(99, (int?)rtu.ReadReg("IW00005"));
            }
            using (var device = new ModbusAsciiStandIn())
            using (var ascii = new MemBusASCII(TestNet.Comm(device.Port), 1))
            {
                // The ASCII MEMOBUS driver uses the same mapping: MW00003 is holding register 3
                // and IW00004 is input register 4.
                Assert.True(ascii.WriteReg("MW00003", 654));
                Assert.Equal(654, device.Holding[3]);
                Assert.Equal(654, (int?)ascii.ReadReg("MW00003"));
                device.InputRegs[4] = 42;
                Assert.Equal(42, (int?)ascii.ReadReg("IW00004"));
            }
        }
    }
}
