/*
 * Tests RpcRemoteDevice<KV5000>, which mirrors a device held by a RemoteNode and reached over TCP
 * RPC. Register values, writes, bit sets and the connected state all pass through the node. The
 * node's DeviceConnected flag drives the mirror's connection state and register quality. The
 * second test shows that RpcCall returns the default value when the node answers with an error or
 * cannot be reached.
 */
using SCADA.Comm;
using SCADA.Drive.Keyence;
using SCADA.Drive.Remote;
using StandIns;
using Xunit;

namespace SCADA.Tests.SmallDevices
{
    public class RemoteDeviceTests
    {
        [Fact]
        public void RpcRemoteDeviceMirrorsDeviceOfNode()
        {
            using (var node = new RemoteNode("PLC1"))
            using (var comm = new TcpRpcComm("127.0.0.1", node.Port))
            using (var remote = new RpcRemoteDevice<KV5000>(comm, "PLC1"))
            {
                // The value is set before polling begins, so the first successful poll can bring
                // it back.
                node["DM10"] = 42;
                Assert.True(TestNet.WaitConnected(comm));
                remote.BeginListen("DM10,DM11,DM12", 100);
                // 轮询带回节点上的新值,设备状态来自 GetDeviceInfo
                Assert.True(TestNet.WaitUntil(() => remote.ListenReg["DM10"].Value == 42
                    && remote.ListenReg["DM11"].State == SCADA.Drive.RegState.Bad, 5000));
                Assert.Equal(ConnectStates.Connected, remote.ConnectState);

                Assert.True(remote.WriteReg("DM11", 7));
                // The write reaches the node by the time WriteReg returns. The mirrored register
                // only catches up on a later poll.
                Assert.Equal(7, node["DM11"]);
                Assert.True(TestNet.WaitUntil(() => remote.ListenReg["DM11"].Value == 7));
                Assert.True(remote.SetBit("MR5"));
                Assert.Equal(1, node["MR5"]);
                // With a count of 2, ReadNReg starting at DM10 also returns DM11.
                Assert.Equal(7, remote.ReadNReg("DM10", 2)["DM11"].Value);

                // 节点上的设备断开: 镜像也断开,寄存器变坏
                node.DeviceConnected = false;
                Assert.True(TestNet.WaitUntil(() => remote.ListenReg["DM11"].State == SCADA.Drive.RegState.Bad));
                // DM10 is checked without waiting because it goes Bad along with DM11.
                Assert.Equal(SCADA.Drive.RegState.Bad, remote.ListenReg["DM10"].State);
                Assert.Equal(ConnectStates.UnConnect, remote.ConnectState);
                // 重连后全部重取: DM10 的新值到来, 节点上没有的 DM12 仍为坏
                node["DM10"] = 43;
                node.DeviceConnected = true;
                Assert.True(TestNet.WaitUntil(() => remote.ListenReg["DM10"].Value == 43 && remote.ListenReg["DM12"].State == SCADA.Drive.RegState.Bad));

                // 字符串注释没有缩放和偏移, 转换后仍为空
                RegAnnotationDto dto = new SCADA.Drive.RegAnnotation { RegName = "DM12", ViewType = SCADA.Drive.RegViewType.String };
                // Assigning the RegAnnotation to a RegAnnotationDto uses a conversion, and a
                // string annotation leaves Scale null.
                Assert.Null(dto.Scale);
            }
        }

        [Fact]
        public void RpcCallGivesDefaultOnErrorReplyOrWithoutNode()
        {
            using (var node = new RemoteNode("PLC1"))
            using (var comm = new TcpRpcComm("127.0.0.1", node.Port))
            using (var none = new TcpRpcComm("127.0.0.1", TestNet.FreePort()))
            {
                Assert.True(comm.RouteOK());
                // The device name PLC2 is unknown to the node, so the call returns null and, as
                // the next line shows, MR0 stays unchanged.
                Assert.Null(comm.RpcCall<ExecuteResult<bool>>("SetBit", new object[] { "PLC2", "MR0" }));
                Assert.Equal(0, node["MR0"]);
                Assert.True(comm.RpcCall<ExecuteResult<bool>>("SetBit", new object[] { "PLC1", "MR0" }));

                // This comm points at a free port where nothing listens, so the route check fails,
                // the state stays UnConnect and RpcCall returns null.
                Assert.False(none.RouteOK());
                Assert.Equal(ConnectStates.UnConnect, none.ConnectState);
                Assert.Null(none.RpcCall<ExecuteResult<bool>>("SetBit", new object[] { "PLC1", "MR0" }));
            }
        }
    }
}
