/*
 * Checks the OPC DA client when no COM server can be reached, and its group logic against an
 * in-process test group. The failing server answers every call with false or null. The device ends
 * up unconnected yet still pauses and resumes. The group tests add items, write them synchronously
 * or asynchronously, and watch the events that report the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPC.Data.Class;
using OPC.Data.Enum;
using OPC.Data.Struct;
using SCADA.Comm;
using SCADA.OpcDa;
using StandIns;
using Xunit;

namespace SCADA.Tests.Opc
{
    public class OpcDaTests
    {
        [Fact]
        public void Server_WithoutCom_FailsCleanly_AndDeviceStaysUnconnected()
        {
            var config = new OpcDaConfig { ServerHost = "127.0.0.1", ProgramId = "Matrikon.OPC.Simulation.1" };
            var server = new OPCServer(config);
            // With no COM server reachable, Connect, GetStatus and AddGroup fail by their return
            // values rather than by exceptions.
            Assert.False(server.Connect());
            Assert.False(server.GetStatus(out _));
            Assert.Null(server.AddGroup("g", 1, 100, 0f, true));

            var device = new OpcDaDevice(new OpcDaComm(config), 0);
            device.BeginListen("Random.Int1", 50);
            // WaitUntil polls until the failed connection shows as UnConnect.
            Assert.True(TestNet.WaitUntil(() => device.ConnectState == ConnectStates.UnConnect));
            // the device has no Comm, and it pauses and resumes
            device.Pause();
            device.Resume();
            Assert.Equal(RunState.Runing, device.RunState);
            device.Dispose();
        }

        /// <summary>
        /// Builds an active item with the given client id and an empty access path.
        /// </summary>
        static OPCItem Item(string id, int clientId) => new OPCItem { bActive = true, ClientId = clientId, ItemID = id, szAccessPath = "" };

        [Fact]
        public void Group_AddsItems_WritesThem_AndReportsDataChanges()
        {
            var standIn = new OpcDaGroup(7, "Line.Speed", "Line.Name");
            var group = new OPCGroup(null, 7, 70, "g", 100, 0f, true, standIn);
            var changes = new List<OPCItemValue>();
            group.InitAsyn();
            group.DataChanged += (s, e) => changes.AddRange(e.Values);

            var results = group.AddItems(new[] { Item("Line.Speed", 11), Item("Line.Name", 12) }, false);
            Assert.All(results, r => Assert.Equal(0, r.Error));
            // The server handles from AddItems address the later writes. Client ids 11 and 12 come
            // back in the change events.
            var handles = results.Select(r => r.ServerId).ToArray();

            // Each write returns one error code per handle, 0 for success, and the writes raise
            // data changes in handle order.
            Assert.Equal(new[] { 0, 0 }, group.SyncWriteItems(handles, new object[] { 3.5, "abc" }));
            Assert.Equal(3.5, standIn["Line.Speed"]);
            Assert.Equal(new object[] { 3.5, "abc" }, changes.Select(c => c.Value));
            Assert.Equal(new[] { 11, 12 }, changes.Select(c => c.ClientId));

            changes.Clear();
            // A value changed inside the test group raises exactly one data change.
            standIn.SetValue("Line.Speed", 4);
            Assert.Equal(4, Assert.Single(changes).Value);
        }

        [Fact]
        public void Group_AsyncReadAndWrite_CompleteThroughTheCallback()
        {
            var standIn = new OpcDaGroup(5, "A");
            var group = new OPCGroup(null, 5, 50, "g", 100, 0f, true, standIn);
            group.InitAsyn();
            var read = new List<OPCItemValue>();
            WriteCompleteEventArgs written = null;
            group.ReadCompleted += (s, e) => read.AddRange(e.Values);
            group.WriteCompleted += (s, e) => written = e;
            var handle = group.AddItems(new[] { Item("A", 21) }, false)[0].ServerId;

            // The asserts right after each call require the test group to raise WriteCompleted and
            // ReadCompleted before the call returns. Write results are keyed by client id 21.
            Assert.Equal(new[] { 0 }, group.AsyncWriteItems(new[] { handle }, new object[] { 9 }, 100, out _));
            Assert.Equal(100, written.TranscationId);
            Assert.Equal(0, written.Results[21]);

            read.Clear();
            // The async read returns the 9 written just before.
            Assert.Equal(new[] { 0 }, group.AsyncReadItems(new[] { handle }, 101, out _));
            Assert.Equal(9, Assert.Single(read).Value);
        }
    }
}
