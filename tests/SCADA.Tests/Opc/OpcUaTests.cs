/*
 * Tests the OPC UA device driver against an in-process server that each test builds on its own
 * endpoint URL and seeds with node values. The first two tests start OpcUaDevice polling with
 * BeginListen and observe it only through ListenReg, ConnectState and RunState. The third uses the
 * static helpers directly: CreateRunClient, root and child browsing, and the five-attribute read.
 * Devices are disposed in a finally block inside the server's using block, so polling stops before
 * the server goes away.
 */
using System;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Server;
using SCADA.Comm;
using SCADA.OpcUa;
using Xunit;

namespace SCADA.Tests.Opc
{
    public class OpcUaTests
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so every call yields a distinct
        /// endpoint path on port 4840.
        /// </summary>
        static string NewUrl() => "opc.tcp://127.0.0.1:4840/" + Guid.NewGuid().ToString("N");

        [Fact]
        public void Device_PollsMoreThan512Tags_AndFollowsTheServer()
        {
            var url = NewUrl();
            using (var server = new StandInServer(url))
            {
                // The list holds 600 tags, T0 to T599, which is more than 512. T520 and T599 lie
                // past the first 512, so their updates show that tags beyond that count are polled
                // too.
                var tags = Enumerable.Range(0, 600).Select(i => "ns=2;s=T" + i).ToList();
                // Seeding every tag with 0 gives each node a value on the server before polling
                // starts.
                tags.ForEach(t => server.SetValue(t, 0));
                var device = new OpcUaDevice(new OpcUaComm(new OpcUaConfig { UAUrl = url }), 0);
                try
                {
                    device.BeginListen(tags, 20);
                    // The three tags get an int, a double and a string, and they sit near the
                    // start, past 512, and at the end of the list.
                    server.SetValue("ns=2;s=T3", 7);
                    server.SetValue("ns=2;s=T599", 2.5);
                    server.SetValue("ns=2;s=T520", "abc");
                    // registers are updated one after another within a scan
                    TestNet.WaitUntil(() => device.ListenReg["ns=2;s=T520"].StringValue == "abc" && device.ListenReg["ns=2;s=T599"].Double == 2.5 && device.ListenReg["ns=2;s=T3"].Int32 == 7);
                    // WaitUntil's result is not asserted on the line above, so these asserts
                    // report which register actually missed its value.
                    Assert.Equal("abc", device.ListenReg["ns=2;s=T520"].StringValue);
                    Assert.Equal(7, device.ListenReg["ns=2;s=T3"].Int32);
                    Assert.Equal(2.5, device.ListenReg["ns=2;s=T599"].Double);
                    Assert.Equal(ConnectStates.Connected, device.ConnectState);

                    // A second change to the same tag shows the device keeps following the server
                    // after the first scan.
                    server.SetValue("ns=2;s=T599", -1.25);
                    Assert.True(TestNet.WaitUntil(() => device.ListenReg["ns=2;s=T599"].Double == -1.25));
                }
                finally
                {
                    // Disposing in finally stops the device's polling even when an assert throws,
                    // and before the server is disposed.
                    device.Dispose();
                }
            }
        }

        [Fact]
        public void RefusedLogin_LeavesDeviceUnconnected()
        {
            var url = NewUrl();
            // With anonymous login turned off, only the user registered on the next line can open
            // a session.
            using (var server = new StandInServer(url) { AllowAnonymous = false })
            {
                server.Users["op"] = "secret";
                server.SetValue("ns=2;s=A", 1);
                var bad = new OpcUaConfig { UAUrl = url, LoginMode = LoginMode.User, UserName = "op", Password = "wrong" };
                // ServerTest returns false for the wrong password and for an anonymous config, and
                // true for the right credentials. This pins down the server's behaviour before the
                // device is tried.
                Assert.False(OpcUaDevice.ServerTest(bad));
                Assert.False(OpcUaDevice.ServerTest(new OpcUaConfig { UAUrl = url }));
                Assert.True(OpcUaDevice.ServerTest(new OpcUaConfig { UAUrl = url, LoginMode = LoginMode.User, UserName = "op", Password = "secret" }));

                var device = new OpcUaDevice(new OpcUaComm(bad), 0);
                try
                {
                    device.BeginListen("ns=2;s=A", 20);
                    // RunState reaches Runing even though login fails, so running and being
                    // connected are separate states.
                    Assert.True(TestNet.WaitUntil(() => device.RunState == RunState.Runing));
                    // The pause gives the polling loop time to try the refused login before the
                    // connect state is checked.
                    System.Threading.Thread.Sleep(100);
                    Assert.Equal(ConnectStates.UnConnect, device.ConnectState);
                    // The register keeps its default 0 although the server holds 1, so nothing was
                    // read through the failed session.
                    Assert.Equal(0, device.ListenReg["ns=2;s=A"].Int32);
                }
                finally
                {
                    device.Dispose();
                }
            }
        }

        [Fact]
        public void Browse_ListsChildren_AndReadsNodeAttributes()
        {
            var url = NewUrl();
            using (var server = new StandInServer(url))
            {
                server.AddObject("ns=2;s=Line1");
                server.SetValue("ns=2;s=Line1.Speed", 12.5, "ns=2;s=Line1");
                var client = OpcUaDevice.CreateRunClient(new OpcUaConfig { UAUrl = url });

                // The root browse returns just the one object added above, and browsing that
                // object returns its single variable.
                var root = OpcUaDevice.GetServerRootNode(client.Session);
                Assert.Equal("ns=2;s=Line1", Assert.Single(root).NodeId.ToString());
                var child = Assert.Single(OpcUaDevice.GetChildNode(client.Session, root[0].NodeId));
                Assert.Equal(NodeClass.Variable, child.NodeClass);

                var attrs = OpcUaDevice.ReadOneNodeFiveAttributes(client.Session, new[] { child.NodeId }.ToList());
                // The five attributes come back in this fixed order: NodeClass as an int, the
                // value, a byte, the node id text and an empty string.
                Assert.Equal(new object[] { (int)NodeClass.Variable, 12.5, (byte)3, "ns=2;s=Line1.Speed", "" }, attrs.Select(a => a.Value));

                server.Dispose();
                // After the server is disposed, ReadNodes on the still-open client throws
                // ServiceResultException rather than returning empty results.
                Assert.Throws<ServiceResultException>(() => client.ReadNodes(new[] { "ns=2;s=Line1.Speed" }));
            }
        }
    }
}
