/*
 * Checks the master's polling scan against a loopback Modbus TCP slave. BeginListen keeps
 * ListenReg in step with the slave, raises RegValueChanged and updates the system registers. Pause
 * and Resume gate the scan, and Dispose must end it even while it is paused. A simulated master
 * scans with no device behind it.
 */
using System.Linq;
using System.Collections.Concurrent;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.Core
{
    public class PollingTests
    {
        [Fact]
        public void ListenedRegistersFollowTheSlaveAndPauseStopsTheScan()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR9,C0-C9");
                Assert.True(TestNet.WaitConnected(slaveComm, master.Comm));
                var changes = new ConcurrentQueue<string>();
                // The sender is the changed RegInfo. The queue is concurrent because the scan may
                // raise this event while the test thread reads the queue.
                master.RegValueChanged += (s, e) => changes.Enqueue(((RegInfo)s).RegName + "=" + e.NewValue);
                master.BeginListen("HR1,HR8;C2;400003.3,400004", 50);

                slave.ListenReg["HR8"].Value = 42;
                slave.ListenReg["C2"].Value = 1;
                Assert.True(TestNet.WaitUntil(() => changes.Contains("HR8=42") && changes.Contains("C2=1")));
                Assert.Equal(42, master.ListenReg["HR8"].Value);
                // a bit of a numbered word and the word after it are read together
                slave.ListenReg["HR2"].Value = 8;
                slave.ListenReg["HR3"].Value = 5;
                // Here 400003 lands on HR2 and 400004 on HR3. HR2 = 8 = 0b1000 sets bit 3, so
                // 400003.3 reads 1, while 400004 takes HR3's 5.
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["400004"].Value == 5 && master.ListenReg["400003.3"].Value == 1));
                Assert.Equal(1, master.SystemReg[SysTagNames.SystemTag_ConnectState].Value);
                Assert.True(TestNet.WaitUntil(() => !string.IsNullOrEmpty(master.SystemReg[SysTagNames.SystemTag_LastScanTime].StringValue)));
                Assert.NotNull(master.SystemReg[SysTagNames.SystemTag_ScanPeriod].Value);

                master.Pause();
                // The 200 ms lets a cycle already under way finish before HR1 changes.
                System.Threading.Thread.Sleep(200);
                slave.ListenReg["HR1"].Value = 7;
                // At a 50 ms period, 300 ms spans about six scans, so an unchanged HR1 shows the
                // scan is held.
                System.Threading.Thread.Sleep(300);
                Assert.NotEqual(7, master.ListenReg["HR1"].Value);
                master.Resume();
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR1"].Value == 7));
                // a paused scan ends on Dispose, once the cycle under way has reached the pause gate
                var paused = System.DateTime.Now;
                master.Pause();
                // A ScanPeriod update later than the pause marks the running cycle as finished.
                // The result is not asserted; the wait is capped at 3000 ms.
                TestNet.WaitUntil(() => master.SystemReg[SysTagNames.SystemTag_ScanPeriod].LastUpdateTime > paused, 3000);
                System.Threading.Thread.Sleep(200);
                var watch = System.Diagnostics.Stopwatch.StartNew();
                master.Dispose();
                Assert.True(watch.ElapsedMilliseconds < 2000);
            }
        }

        [Fact]
        public void SimulatedDeviceScansWithoutADevice()
        {
            // Nothing listens on this free port, so Connected can only come from Simulated.
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", TestNet.FreePort())) { Simulated = true })
            {
                master.BeginListen("HR0~HR3", 20);
                Assert.True(TestNet.WaitUntil(() => master.ConnectState == ConnectStates.Connected));
                Assert.True(master.ListenReg["HR0"].WriteReg("12"));
                Assert.Equal(12, master.ListenReg["HR0"].Value);
            }
        }
    }
}
