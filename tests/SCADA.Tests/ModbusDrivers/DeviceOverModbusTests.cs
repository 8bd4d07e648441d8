/*
 * Drives HMI, PLC and meter drivers whose device is a Modbus device on loopback. The Peer slave
 * serves Weintek, AC800 and the CXT2518 meter, and an AC800 test device handles the codes the
 * slave does not know. Most checks compare the slave-side register that an area name lands on with
 * the value read back through the driver.
 */
using System;
using System.Collections.Generic;
using SCADA.Drive.Inovance;
using SCADA.Drive.WEINVIEW;
using SCADA.Drive.XinYang;
using StandIns;
using Xunit;

namespace SCADA.Tests.ModbusDrivers
{
    public class DeviceOverModbusTests
    {
        [Fact]
        public void WeintekHmiAreasMapOntoModbusTcp()
        {
            using (var peer = new Peer("C0-C10,HR0-HR10,HR10000-HR10005"))
            using (var hmi = new WeiNViewHMI(peer.Connect(), 1))
            {
                Assert.True(hmi.WriteReg("LW3", 7));
                Assert.True(hmi.WriteReg("RW2", 9));
                Assert.True(hmi.WriteReg("LB4", 1));
                Assert.Equal(9, peer.Slave.ListenReg["HR10002"].Value);   // RW from 4x 10000
                Assert.Equal(7, (int?)hmi.ReadReg("LW3"));
                Assert.Equal(9, (int?)hmi.ReadReg("RW2"));
                Assert.Equal(1, (int?)hmi.ReadReg("LB4"));
            }
        }

        [Theory]
        [InlineData(typeof(AC8000ModbusTcp), true)]
        [InlineData(typeof(AC8000ModbusRtu), false)]
        public void Ac800UsesStandardCodesForIxQxMwAndCustomCodesForSd(Type driver, bool tcp)
        {
            using (var peer = new Peer("C0-C31,DI0-DI31,HR0-HR10", tcp))
            using (var plc = (AC8000ModbusTcp)Activator.CreateInstance(driver, peer.Connect(), 1))
            {
                Assert.True(plc.WriteReg("MW4", 4321));
                Assert.Equal(4321, peer.Slave.ListenReg["HR4"].Value);
                Assert.Equal(4321, (int?)plc.ReadReg("MW4"));
                Assert.True(plc.WriteReg("MW0.3", 1));                    // bit 3 of MW0 only
                // Writing 1 to MW0.3 sets bit 3, so HR0 reads 2^3 = 8.
                Assert.Equal(8, peer.Slave.ListenReg["HR0"].Value);
                Assert.Equal(1, (int?)plc.ReadReg("MW0.3"));
                Assert.True(plc.WriteReg("QX1.2", 1));                    // bit 1*8+2
                Assert.Equal(1, peer.Slave.ListenReg["C10"].Value);
                Assert.Equal(1, (int?)plc.ReadReg("QX1.2"));
                // IX0.1 is only checked for a successful read, because nothing sets the slave's
                // discrete inputs.
                Assert.True(plc.ReadReg("IX0.1").IsSucceed);
                // the slave knows no Inovance code: it answers with an exception, which is reported
                var sd = plc.WriteReg("SD3", 5);
                Assert.False(sd.ReturnValue);
                Assert.NotNull(sd.ErrorMessage);
            }
        }

        [Fact]
        public void Ac800ReadsAndWritesSdAndSmThroughItsOwnCodes()
        {
            // The test device keeps SD and SM as separate tables. The test reads them directly to
            // see where each write lands.
            using (var device = new Ac800StandIn())
            using (var plc = new AC8000ModbusTcp(TestNet.Comm(device.Port), 1))
            {
                Assert.True(plc.WriteReg("SD4", 99));
                Assert.Equal(99, device.SD[4]);
                Assert.Equal(99, (int?)plc.ReadReg("SD4"));
                Assert.True(plc.WriteReg("SM5", 1));
                Assert.True(device.SM[5]);
                Assert.Equal(1, (int?)plc.ReadReg("SM5"));
            }
        }

        [Fact]
        public void Cxt2518MeterReadsSevenBytesPerChannel()
        {
            // channel: number, float (little-endian), unit char, 'P'/'F'
            var bytes = new List<byte>();
            // Builds 28 bytes, seven per channel for four channels. Channel 2 gets unit 'k' and
            // channel 3 result 'F'; the others get 'O' and 'P'.
            for (int ch = 1; ch <= 4; ch++)
            {
                bytes.Add((byte)ch);
                // BitConverter gives the float in the host's byte order, so the little-endian
                // layout holds on little-endian hosts.
                bytes.AddRange(BitConverter.GetBytes(ch * 1.5f));
                bytes.Add((byte)(ch == 2 ? 'k' : 'O'));
                bytes.Add((byte)(ch == 3 ? 'F' : 'P'));
            }
            using (var peer = new Peer("HR1-HR14", false))
            using (var meter = new CXT2518_4(peer.Connect(), 1))
            {
                for (int i = 0; i < 14; i++)
                    peer.Slave.ListenReg["HR" + (i + 1)].Value = bytes[i * 2] << 8 | bytes[i * 2 + 1];
                meter.BeginListen("Resistance1", 100);
                // Waits for the polling to report channel 4's 'P' as 1 before checking the other
                // values.
                TestNet.WaitUntil(() => meter.ListenReg["Result4"].Value == 1);
                Assert.Equal(1.5, meter.ListenReg["Resistance1"].Double, 3);
                // Channel 2 holds 2 * 1.5 = 3.0 with unit 'k', which reads back as 3000.
                Assert.Equal(3000, meter.ListenReg["Resistance2"].Double, 3);
                Assert.Equal(0, meter.ListenReg["Result3"].Value);
                Assert.Equal(4, meter.ListenReg["ChannelNo4"].Value);
            }
        }
    }
}
