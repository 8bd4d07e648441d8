/*
 * Checks devices that need no real link: a minimal BaseCNCDevice on a VirtualComm in simulation,
 * and a VirtualPLC holding memory registers without I/O. A polled Modbus TCP device feeds
 * RegValueChanged into OnAlarmTrigger and OnAlarmReset. The test checks that the alarm is raised
 * once and reset once.
 */
using System.Collections.Generic;
using SCADA.CNC;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.CoreJobs
{
    public class DeviceTests
    {
        /// <summary>The smallest CNC device: BaseCNCDevice with its standard registers, no link.</summary>
        class Cnc : BaseCNCDevice
        {
            public Cnc() : base(new VirtualComm("127.0.0.1", 0)) { }
        }

        [Fact]
        public void SimulatedCncListensToTheVariablesItDeclares()
        {
            using (var cnc = new Cnc { Simulated = true })
            {
                cnc.RegAnnotations.Add("SpindleTemp", new RegAnnotation { RegName = "SpindleTemp", RegKind = RegKind.Vari, Scale = 0.1, Unit = "C" });
                var changes = new List<int?>();
                cnc.RegValueChanged += (s, e) => changes.Add(e.NewValue);
                // The address list is empty, yet ListenReg holds SpindleTemp, so the annotated
                // variable is listened to on its own.
                cnc.BeginListen(new List<string>(), 20);
                var reg = cnc.ListenReg["SpindleTemp"];
                // 36.5 / 0.1 = 365 is stored raw; Reading gives 365 × 0.1 = 36.5 with the unit.
                Assert.True(reg.WriteReg("36.5"));
                Assert.Equal(365, reg.Value);
                Assert.Equal("36.5 C", reg.Reading);
                Assert.Equal(new int?[] { 365 }, changes);
            }
        }

        [Fact]
        public void VirtualPlcKeepsMemoryRegistersWithoutIo()
        {
            using (var plc = new VirtualPLC(new VirtualComm("127.0.0.1", 0), 1))
            {
                // The RegInfo is built by hand and tied to the PLC through Protocol. As
                // RegKind.Memnory its write succeeds without I/O, unlike the D0 write below.
                var reg = new RegInfo { RegName = "Count", Protocol = plc, RegKind = RegKind.Memnory, Comment = new RegAnnotation { RegName = "Count" } };
                Assert.Equal(ConnectStates.Connected, plc.ConnectState);
                Assert.True(reg.WriteReg("7"));
                Assert.Equal(7, reg.Value);
                Assert.False(plc.WriteReg("D0", 1));
            }
        }

        [Fact]
        public void AlarmRegisterOfPolledDeviceTriggersAndResets()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var plc = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR9");
                var raised = new List<string>();
                plc.AlarmTriggered += (s, e) => raised.Add("on " + e.Alarm.AlarmCode);
                plc.AlarmReset += (s, e) => raised.Add("off " + e.Alarm.AlarmCode + (e.Alarm.IsClosed ? " closed" : ""));
                // HR5 is the alarm register, 1 its alarm value
                plc.RegValueChanged += (s, e) =>
                {
                    if (((RegInfo)s).RegName != "HR5") return;
                    // A new Alarm is built on each change. The second trigger below raises nothing
                    // even though its object is new, so the active alarm is matched by AlarmCode.
                    var alarm = new Alarm { AlarmCode = "HR5", Desc = "overheat" };
                    if (e.NewValue == 1) plc.OnAlarmTrigger(alarm); else plc.OnAlarmReset(alarm);
                };
                plc.BeginListen("HR5", 20);
                Assert.True(TestNet.WaitUntil(() => slaveComm.ConnectState == ConnectStates.Connected, 10000));
                Assert.True(plc.WriteReg("HR5", 1));
                Assert.True(TestNet.WaitUntil(() => plc.IsAlarmed));
                plc.OnAlarmTrigger(new Alarm { AlarmCode = "HR5" }); // already active: nothing raised
                Assert.True(plc.WriteReg("HR5", 0));
                Assert.True(TestNet.WaitUntil(() => !plc.IsAlarmed && raised.Count == 2));
                // The reset reports the alarm with IsClosed set.
                Assert.Equal(new[] { "on HR5", "off HR5 closed" }, raised);
            }
        }
    }
}
