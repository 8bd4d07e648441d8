/*
 * Accepts device connections on a TCP port and keeps one Session per remote endpoint, keyed by its
 * "ip:port" text. Each accepted socket is either handed to a subscribed driver with a matching IP
 * and port, or read by the server itself through zero-length receives. Bytes the server reads are
 * cut into frames by each ResponseInfo rule and raised through DataReceived. Drivers call Register
 * and UnRegister to stop and resume server-side reading. Dispose sets a flag that the accept loop,
 * the retry wait and the accept callback all check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SCADA.Comm
{
    public class TcpServer : IDisposable
    {
        private TcpListener Listener { get; set; }
        /// <summary>
        /// Set only by Dispose. Checked by the accept retry loop and by ClientConnected so that no
        /// new work starts after shutdown.
        /// </summary>
        private bool isDispose;
        public event EventHandler<NewSessionAcceptedEventArgs> NewSessionAccepted;
        public event EventHandler<DataReceivedEventArg> DataReceived;
        public event EventHandler<BeginDataReceiveEventArg> BeginDataReceive;
        public int ListenPort { get; private set; }

        public TcpServer(int port) : this(port, null)
        {

        }
        /// <summary>
        /// 临时接收(需要响应的)会话信息
        /// </summary>
        private Dictionary<string, ResponseInfo> ReceivingSessionResponseInfo = new Dictionary<string, ResponseInfo>();

        /// <summary>
        /// 客戶接入的会话管理(Socket.RemoteEndPoint,Session)
        /// </summary>
        private ConcurrentDictionary<string, Session> Session { get; } = new ConcurrentDictionary<string, Session>();

        /// <summary>
        /// Driver subscriptions, matched against sessions by IP address. A subscription Port of 0
        /// matches any remote port.
        /// </summary>
        private readonly List<SocketSessionInfo> SessionInfos = new List<SocketSessionInfo>();
        /// <summary>
        /// Framing rules applied to received bytes. When this list is empty, OnDataReceived
        /// discards everything the server reads.
        /// </summary>
        private List<ResponseInfo> ResponseInfos = new List<ResponseInfo>();
        /// <summary>
        /// If the port is already in use, the constructor logs the error and returns early.
        /// Listener then stays null and no listening starts.
        /// </summary>
        public TcpServer(int port, ResponseInfo response)
        {
            ListenPort = port;
            if (SocketEx.PortIsUsed(ListenPort))
            {
                ScadaExtersion.PrintTraceError($"本地端口:{port} 已被占用,Tcp服务器无法启动");
                return;
            }
            Listener = new TcpListener(IPAddress.Any, ListenPort);
            if (response != null)
            {
                ResponseInfos.Add(response);
            }
            // Runs on the caller's thread, so the constructor blocks for as long as starting the
            // listener keeps failing.
            BeginListen();
        }

        public override string ToString()
        {
            return string.Format("{0}", this.Listener.LocalEndpoint);
        }

        internal void Subscribe(SocketSessionInfo sessionInfo)
        {
            this.SessionInfos.Add(sessionInfo);
            if (this.Session.Any(t => t.Value.IpAddress == sessionInfo.IpAddress && (sessionInfo.Port == 0 || sessionInfo.Port == t.Value.Port)))
            {
                sessionInfo.TcpServerComm.BeginConnect();
            }
        }

        internal void UnSubscribe(SocketSessionInfo sessionInfo)
        {
            this.SessionInfos.Remove(sessionInfo);
        }

        void BeginListen()
        {
            while (!isDispose)
            {
                try
                {
                    Listener.Start();
                    // Only the first accept is armed here. Each ClientConnected call arms the next
                    // one, so the loop breaks after one success.
                    Listener.BeginAcceptSocket(new AsyncCallback(ClientConnected), Listener);
                    break;
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                    // Waits 50 × 100 ms = 5 s between attempts. It checks isDispose every 100 ms
                    // so that Dispose cuts the wait short.
                    for (int i = 0; i < 50; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                        if (isDispose)
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void ClientConnected(IAsyncResult ar)
        {
            Socket socket = null;
            string remoteIp;
            int remotePort;
            try
            {
                // After Dispose the callback returns without ending the accept and without
                // re-arming the listener, so accepting stops.
                if (this.isDispose)
                {
                    return;
                }
                TcpListener listener = (TcpListener)ar.AsyncState;
                socket = listener.EndAcceptSocket(ar);
                SocketEx.KeepAlive(socket, 1, 30 * 1000, 1000);
                socket.NoDelay = true;
                // Re-arms the accept on a separate task, so the next device can connect while this
                // socket is still being set up.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        listener.BeginAcceptSocket(new AsyncCallback(this.ClientConnected), listener);
                    }
                    catch (Exception ex)
                    {
                        ScadaExtersion.Print(ex);
                    }
                });
                var remoteIpPort = (IPEndPoint)socket.RemoteEndPoint;
                var sessionId = socket.RemoteEndPoint.ToString();
                remoteIp = remoteIpPort.Address.ToString();
                remotePort = remoteIpPort.Port;
                Session session = new Session()
                {
                    SessionID = sessionId,
                    Socket = socket,
                    IpAddress = remoteIp,
                    Port = remotePort
                };
                // Removes and closes any session stored under the same key, so the TryAdd below
                // does not fail on a leftover entry.
                CloseSocket(sessionId);
                this.Session.TryAdd(sessionId, session);
                // Only the first matching subscription gets the socket. Without a match, the
                // server reads the socket itself.
                SocketSessionInfo sessionInfo = this.SessionInfos.Where(t => t.IpAddress == remoteIp && (t.Port == 0 || t.Port == remotePort)).FirstOrDefault();
                if (sessionInfo != null)
                {
                    sessionInfo.TcpServerComm.BeginConnect();
                }
                else
                {
                    // A zero-length receive completes when data arrives without consuming it.
                    // SocketReceived then pulls the bytes with Receive.
                    socket.BeginReceive(session.SocketBuff, 0, 0, SocketFlags.None, new AsyncCallback(SocketReceived), session);
                }
                NewSessionAccepted?.Invoke(this, new NewSessionAcceptedEventArgs()
                {
                    Session = session
                });
                ScadaExtersion.PrintDebugLine(sessionId + " accepted!");
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
            }
        }

        private void SocketReceived(IAsyncResult ar)
        {
            var session = (Session)ar.AsyncState;
            try
            {
                // A socket that is no longer connected, or that no driver uses and whose peer has
                // closed it (readable with nothing to read), is dropped from the table and closed,
                // and its receive chain ends here.
                if (!session.Socket.Connected || (!session.IsUsed && session.Socket.Poll(0, SelectMode.SelectRead) && session.Socket.Available == 0))
                {
                    this.Session.TryRemove(session.SessionID, out var removeSession);
                    SocketEx.SafeClose(session.Socket);
                    return;
                }
                session.Socket.EndReceive(ar);
                if (!session.IsUsed)//该会话是否正被活动驱动器使用
                {
                    // Drains every byte already queued on the socket into ReceiveBuffer, at most
                    // SocketBuff.Length bytes per call.
                    while (session.Socket.Available > 0)
                    {
                        var receiveLength = session.Socket.Receive(session.SocketBuff, Math.Min(session.Socket.Available, session.SocketBuff.Length), SocketFlags.None);
                        session.ReceiveBuffer.AddRange(session.SocketBuff.Take(receiveLength));
                    }
                    // Exceptions from framing or from DataReceived handlers are swallowed, so one
                    // bad frame does not end the receive chain.
                    try
                    {
                        OnDataReceived(session);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The receive is re-armed even while IsUsed is set, so server-side reading resumes
                // as soon as UnRegister clears the flag.
                session.Socket.BeginReceive(session.SocketBuff, 0, 0, SocketFlags.None, new AsyncCallback(this.SocketReceived), session);
            }
            catch (Exception ex)
            {
                // Error code 10054 is logged only as a debug disconnect line, and every other
                // error is printed. In both cases the session is removed from the table.
                if (ex is SocketException sockEx && sockEx.ErrorCode == 10054)
                {
                    ScadaExtersion.PrintDebugLine(session.SessionID + " disconnected!");
                }
                else
                {
                    ScadaExtersion.Print(ex);
                }
                this.Session.TryRemove(session.SessionID, out var removeSession2);
            }
        }


        /// <summary>
        /// Removes the session and closes its socket. An unknown id does nothing.
        /// </summary>
        public void CloseSocket(string sessionId)
        {
            if (this.Session.TryRemove(sessionId, out Session session))
            {
                SocketEx.SafeClose(session.Socket);
            }
        }

        /// <summary>
        /// 获取可用的Socket
        /// </summary>
        /// <param name="iPaddress"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public Socket GetSocket(string iPaddress, int port)
        {
            // Parse throws on malformed text. Printing the parsed address back gives the same form
            // the session keys use.
            var ar = IPAddress.Parse(iPaddress);

            string filterString = "";
            if (port == 0)
            {
                filterString = $"{ar}:";
            }
            else
            {
                filterString = $"{ar}:{port}";
            }
            if (iPaddress == "0.0.0.0" && port == 0)
            {
                var sessions = from t in this.Session
                               orderby t.Value.CreateTime
                               select t;
                if (sessions == null)
                {
                    return null;
                }
                foreach (var item in sessions)
                {
                    var socket = item.Value.Socket;
                    if (SocketEx.IsConnected(socket))
                    {
                        return socket;
                    }
                    else
                    {
                        this.Session.TryRemove(item.Key, out var removeSession);
                        continue;
                    }
                }
            }
            else if (iPaddress == "0.0.0.0")
            {
                var sessions = from t in this.Session
                               where t.Key.EndsWith($":{port}")
                               orderby t.Value.CreateTime
                               select t;
                if (sessions == null)
                {
                    return null;
                }
                foreach (var item in sessions)
                {
                    var socket = item.Value.Socket;
                    if (SocketEx.IsConnected(socket))
                    {
                        return socket;
                    }
                    else
                    {
                        this.Session.TryRemove(item.Key, out var removeSession);
                        continue;
                    }
                }
            }
            else
            {
                var sessions = from t in this.Session
                               where port == 0 ? t.Key.StartsWith(filterString) : t.Key == filterString
                               orderby t.Value.CreateTime
                               select t;
                if (sessions == null)
                {
                    return null;
                }
                foreach (var item in sessions)
                {
                    var socket = item.Value.Socket;
                    if (SocketEx.IsConnected(socket))
                    {
                        return socket;
                    }
                    else
                    {
                        this.Session.TryRemove(item.Key, out var removeSession);
                        continue;
                    }
                }
            }
            // Null when no session matched or every matching socket was disconnected.
            return null;
        }

        /// <summary>
        /// Every ResponseInfo is pointed at the session's own buffer, so frames are taken from the
        /// front and the bytes left over stay for the next receive. While frames are being
        /// extracted, ReceivingSessionResponseInfo holds the rule so that Dispose can dispose it.
        /// </summary>
        private void OnDataReceived(Session session)
        {
            // The framing rules are shared by all sessions, so one session is framed at a time.
            lock (ResponseInfos)
            if (ResponseInfos?.Count > 0)//如果需要响应格式
            {
                foreach (var responseInfo in ResponseInfos)
                {
                    responseInfo.ReceiveBuffer = session.ReceiveBuffer;
                    this.ReceivingSessionResponseInfo[session.SessionID] = responseInfo;
                    // A single receive can hold several frames. The loop raises one DataReceived
                    // per complete frame, with the session as sender, and stops at the first
                    // incomplete one.
                    while (true)//重复判断缓存里的数据
                    {
                        //检测应该返回数据的长度
                        if (responseInfo.CheckResponseInfo(1, out int length))
                        {
                            //检查成功，提取报文用于处理
                            var bytes = responseInfo.ReceiveBuffer.GetAndRemoveRange(0, length).ToList();
                            DataReceived?.Invoke(session, new DataReceivedEventArg()
                            {
                                Comm = session,
                                ReceivedData = bytes,
                                ResponseInfo = responseInfo,
                            });
                        }
                        else
                        {
                            break;//等待下次接收
                        }
                    }
                    this.ReceivingSessionResponseInfo.Remove(session.SessionID);
                }
            }
            else
            {
                // Without framing rules the bytes are dropped, so ReceiveBuffer never grows
                // without bound.
                session.ReceiveBuffer.GetAndRemoveRange(0, session.ReceiveBuffer.Count);
            }

        }

        public void Dispose()
        {
            // Set before anything is closed, so accept callbacks that fire because the listener
            // stops return early.
            this.isDispose = true;
            Listener?.Stop();
            lock (Session)
            {
                // Iterates over a snapshot, because Clear runs afterwards inside the same block.
                foreach (var session in Session.Values.ToList())
                {
                    SocketEx.SafeClose(session.Socket);
                    session.SocketBuff = null;
                }
                // Disposes any rule that is in the middle of extracting frames when shutdown
                // happens.
                foreach (var responseInfo in ReceivingSessionResponseInfo.ToList())
                {
                    responseInfo.Value.Dispose();
                }
                Session.Clear();
                ReceivingSessionResponseInfo.Clear();
            }
            ScadaExtersion.PrintDebugLine($"{Listener?.LocalEndpoint} stop!");
        }

        /// <summary>
        /// 广播给所有连接的Session
        /// </summary>
        /// <param name="bytes"></param>
        public void Broadcast(byte[] bytes)
        {
            lock (Session)
            {
                // Sends to a snapshot. A session whose Send throws is removed from the table, and
                // the broadcast continues with the rest.
                foreach (var v in Session.Values.ToList())
                {
                    try
                    {
                        v.Socket.Send(bytes);
                    }
                    catch (Exception ex)
                    {
                        this.Session.TryRemove(v.SessionID, out var removeSession);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the session as owned by a driver. SocketReceived then leaves its bytes on the
        /// socket for the driver. An unknown id is ignored.
        /// </summary>
        internal void Register(string sessionId)
        {
            if (this.Session.TryGetValue(sessionId, out var session))
            {
                session.IsUsed = true;
            }
        }

        /// <summary>
        /// Returns the session to server-side reading on its next receive completion. An unknown id
        /// is ignored.
        /// </summary>
        internal void UnRegister(string sessionId)
        {
            if (this.Session.TryGetValue(sessionId, out var session))
            {
                session.IsUsed = false;
            }
        }
    }
}
