using System;
using SCADA.Comm;
using SCADA.Drive.Modbus;

namespace SCADA.Tests.ModbusDrivers
{
    /// <summary>
    /// The project's own Modbus slave on loopback, as the device of a Modbus-based driver.
    /// Comms connect in the background, so each helper waits for the link before handing it out.
    /// </summary>
    sealed class Peer : IDisposable
    {
        readonly TcpServer server;
        readonly TcpServerComm slaveComm;
        public readonly ModbusSlaveRtu Slave;
        public readonly int Port = TestNet.FreePort();

        public Peer(string listen, bool tcp = true, int station = 1)
        {
            server = new TcpServer(Port);
            slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server };
            Slave = tcp ? new ModbusSlaveTcp(slaveComm, station) : new ModbusSlaveRtu(slaveComm, station);
            Slave.BeginListen(listen);
        }

        /// <summary>A client comm to this peer, connected (the slave side too).</summary>
        public TcpComm Connect()
        {
            var comm = TestNet.Comm(Port);
            TestNet.WaitConnected(slaveComm);
            return comm;
        }

        public void Dispose()
        {
            Slave.Dispose();
            slaveComm.Dispose();
            server.Dispose();
        }
    }
}
