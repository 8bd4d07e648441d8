/*
 * Provides socket channels built on BaseSocketComm for three cases: a TCP link whose socket is
 * taken from a shared TcpServer, a UDP socket, and a placeholder channel that performs no I/O. For
 * TCP, assigning TcpServer subscribes this channel's session info. BeginConnect then asks
 * GetNewSocket for an accepted socket matching address and port, registers it under its remote
 * endpoint string, starts receiving and refreshes CommInfo; OnUnConnected closes that same
 * session. The TCP and UDP constructors store their response rules as new ResponseInfos lists.
 */
#region 引用命名空间

using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

#endregion

namespace SCADA.Comm
{
    /// <summary>
    /// 新会话接入事件参数
    /// </summary>
    public class NewSessionAcceptedEventArgs : EventArgs
    {
        public Session Session { get; set; }
    }

    /// <summary>
    /// TCP服务器通讯接口
    /// </summary>
    [DisplayName("TCP服务器")]
    [Description("本机作为TCP服务器,设备作为TCP客户端,不指定设备及端口则任意IP和端口都能被接收")]
    public class TcpServerComm : BaseSocketComm
    {
        #region 属性

        private int remotePort;
        private TcpServer _TcpServer;

        public TcpServer TcpServer
        {
            get => _TcpServer;
            set
            {
                // The subscription happens only when a different server is assigned; assigning
                // null stores null and subscribes nothing.
                if (value != _TcpServer)
                {
                    _TcpServer = value;
                    _TcpServer?.Subscribe(SessionInfo);
                }
            }
        }

        /// <summary>
        /// Holds the remote endpoint string of the matched socket; it stays null until GetNewSocket
        /// finds one, and OnUnConnected closes the session by this key.
        /// </summary>
        private string SessionID { get; set; }

        private SocketSessionInfo SessionInfo { get; set; }

        #endregion

        #region 构造方法

        internal override void BeginConnect()
        {
            // If no matching socket exists yet, only OnBeginConnect runs, and the state, endpoints
            // and CommInfo are left as they were.
            OnBeginConnect();
            Socket = GetNewSocket();
            if (Socket != null)
            {
                OnConnected();
                Socket.BeginReceive(SocketBuff, 0, SocketBuff.Length, SocketFlags.None, SocketReceived, Socket);
                ConnectState = ConnectStates.Connected;
                // IPAddress is overwritten with the actual remote address, and remotePort is kept
                // so CommInfo can show the real port when the configured Port is 0.
                RemotePoint = (IPEndPoint)Socket.RemoteEndPoint;
                LocalPoint = (IPEndPoint)Socket.LocalEndPoint;
                IPAddress = RemotePoint.Address.ToString();
                remotePort = RemotePoint.Port;
                OnCommInfoChanged();
                OnPropertyChanged("CommInfo");
            }
        }

        public TcpServerComm(string ipAddress, int port) : base(ipAddress, port, ProtocolType.Tcp)
        {
            // The base constructor has already run, so IpAddress here takes the value IPAddress
            // holds after base initialization.
            SessionInfo = new SocketSessionInfo
            {
                SessionID = Guid.NewGuid().ToString(),
                IpAddress = IPAddress,
                Port = port,
                TcpServerComm = this
            };
        }

        internal override void OnCommInfoChanged()
        {
            // Example: with Port 0 and a peer on port 50123, the text is the address, then
            // ":50123", then the server's listen port (0 when no server is set), then timeout and
            // interval in parentheses.
            CommInfo =
                $"{IPAddress}:{(Port == 0 ? remotePort : Port)},{TcpServer?.ListenPort ?? 0}({RespondTimeOut},{MinInterval})";
        }

        [Obsolete("已被 TcpServerComm(string ipAddress, int port, ResponseInfo responseInfo) 取代")]
        public TcpServerComm(string ipAddress, int port, CommEndFlag ef = null) : this(ipAddress, port)
        {
            // A null end flag leaves EFs unchanged.
            if (ef != null)
                EFs = new List<CommEndFlag> { ef };
        }

        public TcpServerComm(string ipAddress, int port, ResponseInfo responseInfo) : this(ipAddress, port)
        {
            ResponseInfos = new List<ResponseInfo> { responseInfo };
        }

        public TcpServerComm(string ipAddress, int port, IEnumerable<ResponseInfo> responseInfos) : this(ipAddress, port)
        {
            // ToList builds a new list, so later changes to the caller's collection do not alter
            // ResponseInfos.
            ResponseInfos = responseInfos.Select(t => t).ToList();
        }
        #endregion
        #region 链路
        /// <summary>
        /// 关闭链路
        /// </summary>
        public override void OnUnConnected() => TcpServer?.CloseSocket(SessionID);
        #endregion

        /// <summary>
        /// 根据<see cref="BaseSocketComm.IPAddress"/>和<see cref="BaseSocketComm.Port"/>匹配套接字.
        /// <para>StackOverflow上，同样需求的提问</para>
        /// <para><see href="https://stackoverflow.com/questions/33809603/method-that-would-return-a-socket-from-a-list-where-a-specificproperty-equals-s#comment82841022_33809603"/></para>
        /// </summary>
        /// <seealso cref="BaseSocketComm.IPAddress"/>
        /// <seealso cref="BaseSocketComm.Port"/>

        protected override Socket GetNewSocket()
        {
            Socket socket = TcpServer?.GetSocket(IPAddress, Port);
            if (socket != null)
            {
                // The session key is the socket's remote endpoint in address:port form, and it is
                // registered with the server right away.
                SessionID=socket.RemoteEndPoint.ToString();
                TcpServer.Register(SessionID);
            }
            return socket;
        }
    }


    /// <summary>
    /// Describes one channel to the TCP server: a fresh GUID session id, the configured address and
    /// port, and a back reference to the owning channel; ToString gives address:port.
    /// </summary>
    class SocketSessionInfo
    {
        public string SessionID { get; set; }
        public string IpAddress { get; set; }

        public int Port { get; set; } = 0;

        public TcpServerComm TcpServerComm { get; set; }

        public override string ToString() => $"{IpAddress}:{Port}";
    }

    /// <summary>
    /// UDP接口
    /// </summary>
    [DisplayName("UDP客户端")]
    [Description("采用UDP通信通道")]
    public class UdpComm : BaseSocketComm
    {

        public UdpComm(string ipAddress, int port) : base(ipAddress, port, ProtocolType.Udp) { }

        [Obsolete("已被 UdpComm(string ipAddress, int port, ResponseInfo responseInfo) 取代")]
        public UdpComm(string ipAddress, int port, CommEndFlag ef)
            : base(ipAddress, port, ProtocolType.Udp)
        {
            EFs = new List<CommEndFlag> { ef };
        }

        public UdpComm(string ipAddress, int port, ResponseInfo responseInfo)
            : this(ipAddress, port)
        {
            ResponseInfos = new List<ResponseInfo> { responseInfo };
        }

        /// <summary>
        /// Chains with local port 0, so this form connects to the remote endpoint instead of
        /// binding locally.
        /// </summary>
        public UdpComm(string ipAddress, int port, IEnumerable<ResponseInfo> responseInfos)
            : this(ipAddress, port, 0, responseInfos)
        { }

        public UdpComm(string ipAddress, int port, int localport, ResponseInfo responseInfos)
            : this(ipAddress, port, localport, new List<ResponseInfo> { responseInfos })
        { }

        public UdpComm(string ipAddress, int port, int localport, IEnumerable<ResponseInfo> responseInfos)
            : base(ipAddress, port, ProtocolType.Udp, localport)
        {
            ResponseInfos = responseInfos.Select(t => t).ToList();
        }
        protected override Socket GetNewSocket()
        {
            // Parse runs outside the try block, so an address that is not a literal IP throws to
            // the caller rather than returning null.
            RemotePoint = new IPEndPoint(System.Net.IPAddress.Parse(IPAddress), Port);
            // ReceiveTimeout takes RespondTimeOut in milliseconds; broadcast is enabled on every
            // UDP socket.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
            {
                ReceiveTimeout = RespondTimeOut,
                EnableBroadcast = true
            };
            try
            {
                // A nonzero local port means the socket is bound to that port on all interfaces
                // and returned without a connect, so the remote side is kept only in RemotePoint.
                if (LocalPort != 0)
                {
                    IPEndPoint localpoint = new IPEndPoint(System.Net.IPAddress.Any, LocalPort);
                    socket.Bind(localpoint);
                    return socket;
                }
                else
                {
                    // A UDP connect only fixes the default peer; a false Connected value or any
                    // exception leads to disposal and a null result.
                    socket.Connect(IPAddress, Port);
                    if (socket.Connected)
                        return socket;
                }
            }
            catch (Exception)
            {
            }
            socket.Dispose();
            return null;
        }
    }

    /// <summary>
    /// Placeholder channel: connect, pause and resume do nothing, and the route always reports OK.
    /// </summary>
    [DisplayName("虚拟通道(占位)")]
    public class VirtualComm : BaseSocketComm
    {
        public VirtualComm(string ipAddress, int port) : base(ipAddress, port, ProtocolType.Unknown) { }
        internal override void BeginConnect()
        {
        }
        public override void Pause()
        {
        }

        public override void Resume()
        {
        }
        
        public override bool RouteOK() => true;

        /// <summary>
        /// Nothing is transmitted; the byte count is added to SendCount and success is reported, so
        /// send statistics still grow.
        /// </summary>
        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            SendCount += bytes.Count();
            return true;
        }
    }
}
