/*
 * Runs the S7comm drivers for the 200 Smart, 300 and 1200 against an in-process device on a local
 * port. The tests cover byte, word, double-word and bit addresses in the V, M, I, Q, AQ and DB
 * areas, and for the 1200 also STRING and DTL values. They also cover the PDU size after
 * negotiation and WriteMulReg batches that span several DBs, areas and requests.
 */
using System.Collections.Generic;
using SCADA.Drive.Siemens.S7Comm;
using StandIns;
using Xunit;

namespace SCADA.Tests.Siemens
{
    public class S7CommTests
    {
        [Fact]
        public void S7_200SmartWritesAndReadsVMIQ()
        {
            using (var dev = new S7CommDevice())
            using (var plc = new S7_200Smart(TestNet.Comm(dev.Port), 1))
            {
                Assert.True(plc.WriteReg("VW10", 4321));
                Assert.Equal(4321, (int?)plc.ReadReg("VW10"));
                Assert.True(plc.WriteReg("MD8", 70000));
                Assert.Equal(70000, (int?)plc.ReadReg("MD8"));
                Assert.True(plc.SetBit("Q1.2"));
                // Setting Q1.2 reads back through QB1 as 4 (1 << 2).
                Assert.Equal(4, (int?)plc.ReadReg("QB1"));
                Assert.True(plc.WriteReg("IB2", 9));
                // IB2 = 9 is binary 1001, so bit 3 reads 1.
                Assert.Equal(1, (int?)plc.ReadReg("I2.3"));
                Assert.True(plc.WriteReg("AQW1", 300));
                Assert.Equal(300, (int?)plc.ReadReg("AQW1"));
            }
        }

        [Fact]
        public void S7_300WritesAndReadsDbAndM()
        {
            using (var dev = new S7CommDevice())
            using (var plc = new S7_300(TestNet.Comm(dev.Port), 2))
            {
                Assert.True(plc.WriteReg("DB5.DBW2", 300));
                Assert.Equal(300, (int?)plc.ReadReg("DB5.DBW2"));
                Assert.True(plc.SetBit("M3.7"));
                // M3.7 is the top bit of MB3, so it reads 0x80.
                Assert.Equal(0x80, (int?)plc.ReadReg("MB3"));
            }
        }

        [Fact]
        public void S7_1200ReadsAndWritesDbTypesAfterPduNegotiation()
        {
            using (var dev = new S7CommDevice())
            using (var plc = new S7_1200(TestNet.Comm(dev.Port), 1))
            {
                Assert.True(plc.SetBit("DB1.DBX0.1"));
                Assert.Equal(1, (int?)plc.ReadReg("DB1.DBX0.1"));
                // After the first exchanges, PDUSize reads 240.
                Assert.Equal(240, plc.PDUSize);
                Assert.True(plc.WriteReg("DB1.DBB3", 200));
                Assert.Equal(200, (int?)plc.ReadReg("DB1.DBB3"));
                Assert.True(plc.WriteReg("DB1.DBD4", -5));
                Assert.Equal(-5, (int?)plc.ReadReg("DB1.DBD4"));
                Assert.True(plc.WriteReg("DB1.STRING10[20]", "hello"));
                Assert.Equal("hello", plc.ReadNReg("DB1.STRING10[20]")["DB1.STRING10[20]"].StringValue);
                // text longer than the declared length is cut to it: DBB36 after STRING30[4] stays 0
                Assert.True(plc.WriteReg("DB1.STRING30[4]", "abcdefgh"));
                Assert.Equal("abcd", plc.ReadNReg("DB1.STRING30[4]")["DB1.STRING30[4]"].StringValue);
                Assert.Equal(0, (int?)plc.ReadReg("DB1.DBB36"));
                Assert.True(plc.WriteReg("DB1.DTL40", "2024-05-06 07:08:09"));
                // The DTL is read back with milliseconds appended as .000.
                Assert.Equal("2024-05-06 07:08:09.000", plc.ReadNReg("DB1.DTL40")["DB1.DTL40"].StringValue);
            }
        }

        [Fact]
        public void S7_1200WriteMulRegSendsSeveralItemsInOneRequest()
        {
            using (var dev = new S7CommDevice())
            using (var plc = new S7_1200(TestNet.Comm(dev.Port), 1))
            {
                // Three items of different sizes, a byte, a word and a string, go in one request.
                Assert.True(plc.WriteMulReg(new Dictionary<string, object[]> { { "DB2.DBB1", new object[] { (byte)7 } }, { "DB2.DBW4", new object[] { (short)1000 } }, { "DB2.STRING10[20]", new object[] { "ab" } } }));
                Assert.Equal(7, (int?)plc.ReadReg("DB2.DBB1"));
                Assert.Equal(1000, (int?)plc.ReadReg("DB2.DBW4"));
                Assert.Equal("ab", plc.ReadNReg("DB2.STRING10[20]")["DB2.STRING10[20]"].StringValue);
                // 20 separate words need more than one 240-byte PDU
                var many = new Dictionary<string, object[]>();
                // The offsets run 0, 4 and so on up to 76, so DBW76 holds the last value, i = 19 +
                // 1 = 20.
                for (int i = 0; i < 20; i++) many["DB3.DBW" + i * 4] = new object[] { (short)(i + 1) };
                Assert.True(plc.WriteMulReg(many));
                Assert.Equal(20, (int?)plc.ReadReg("DB3.DBW76"));
                many.Clear();
                // This writes bit 1 of each byte from 100 to 119, so DBB119 reads 2.
                for (int i = 0; i < 20; i++) many["DB3.DBX" + (100 + i) + ".1"] = new object[] { true };
                Assert.True(plc.WriteMulReg(many));
                Assert.Equal(2, (int?)plc.ReadReg("DB3.DBB119"));
            }
        }

        [Fact]
        public void S7_1200WriteMulRegPutsItemsOfSeveralDbsAndAreasAtTheirOwnOffsets()
        {
            using (var dev = new S7CommDevice())
            using (var plc = new S7_1200(TestNet.Comm(dev.Port), 1))
            {
                // The items span two DBs and the M area, and each one must land at its own offset.
                Assert.True(plc.WriteMulReg(new Dictionary<string, object[]> { { "DB5.DBW0", new object[] { (short)11 } }, { "DB5.DBW2", new object[] { (short)-22 } }, { "DB5.DBB4", new object[] { (byte)7 } }, { "DB6.DBB5", new object[] { (byte)8 } }, { "MW20", new object[] { (short)33 } } }));
                Assert.Equal(11, (int?)plc.ReadReg("DB5.DBW0"));
                // The value is read through Short so that the negative sign is checked.
                Assert.Equal(-22, plc.ReadNReg("DB5.DBW2")["DB5.DBW2"].Short);
                Assert.Equal(8, (int?)plc.ReadReg("DB6.DBB5"));
                Assert.Equal(33, (int?)plc.ReadReg("MW20"));
            }
        }
    }
}
