/*
 * Implements a socket channel on top of BaseComm that connects in the background, receives
 * asynchronously and reconnects after errors. The constructor parses the address and calls
 * BeginConnect, which starts at most one TryConnect loop. That loop gets a socket from
 * GetNewSocket, starts BeginReceive and records the endpoints and ConnectState. Each completed
 * receive feeds the BaseComm buffer and events and then re-arms itself; a closed or failed socket
 * goes to ExceptionHannder, which waits 5 s and reconnects. Pause, Resume, Restart and Dispose
 * coordinate through lock(this), IsPaused and IsTryConnecting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SCADA.Comm
{
    /// <summary>
    /// 通讯方式基类
    /// </summary>
    public abstract class BaseSocketComm : BaseComm
    {
        /// <summary>
        /// 套接字
        /// </summary>
        private Socket _socket;

        /// <summary>
        /// 套接字
        /// </summary>
        protected Socket Socket
        {
            get => _socket;
            set
            {
                // Acts only on a real change. Null maps to UnKonwn; any other socket maps to
                // Connected or UnConnect according to its Connected flag.
                if (value != _socket)
                {
                    _socket = value;
                    if (_socket == null) { ConnectState = ConnectStates.UnKonwn; return; }

                    ConnectState = Socket.Connected ? ConnectStates.Connected : ConnectStates.UnConnect;
                }
            }
        }



        public IPEndPoint LocalPoint { get; protected set; }
        public IPEndPoint RemotePoint { get; protected set; }

        /// <summary>
        /// A single 102400-byte buffer reused by every BeginReceive, which is why SocketReceived
        /// copies the bytes out before re-arming.
        /// </summary>
        protected byte[] SocketBuff { get; set; } = new byte[102400];

        private ProtocolType ProtocolType { get; set; }

        private string _IPAddress;
        private int _Port;
        private int _LocalPort;

        public string IPAddress
        {
            get
            {
                return _IPAddress;
            }

            // Also updated from RemotePoint after each connect; a change rebuilds CommInfo.
            protected set
            {
                if (value != _IPAddress)
                {
                    _IPAddress = value;

                  

                    OnCommInfoChanged();
                    OnPropertyChanged("IPAddress");
                }
            }
        }

        public int Port
        {
            get
            {
                return _Port;
            }
            protected set
            {
                if (value != _Port)
                {
                    _Port = value;
                  

                    OnCommInfoChanged();
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// Set from the constructor argument. Unlike IPAddress and Port, a change does not rebuild
        /// CommInfo.
        /// </summary>
        public int LocalPort
        {
            get
            {
                return _LocalPort;
            }

            set
            {
                if (value != _LocalPort)
                {
                    _LocalPort = value;

                    OnPropertyChanged("LocalPort");
                }
            }
        }

        #region 连接状态

        private ConnectStates _ConnectState;

        /// <summary>
        /// Unlike the base property, this override raises only ConnectStateChanged and not
        /// PropertyChanged.
        /// </summary>
        public override ConnectStates ConnectState
        {
            get { return _ConnectState; }
            set
            {
                if (_ConnectState != value)//状态改变时
                {

                    ConnectStates oldstate = _ConnectState;
                    _ConnectState = value;

                    OnConnectStateChanged(value, oldstate, "");

                }
            }
        }

        #endregion 连接状态
        private int NullDataCnt { get; set; }

        #region 方法
        internal override void OnCommInfoChanged()
        {
            // Format is ProtocolType:IPAddress:Port(RespondTimeOut,MinInterval).
            CommInfo = $"{ProtocolType}:{IPAddress}:{Port}({RespondTimeOut},{MinInterval})";
        }
        /// <summary>
        /// Set by Pause while a connect is in progress, and by Dispose.
        /// </summary>
        AutoResetEvent ConnectLock { get; set; } = new AutoResetEvent(false);

        #region ctor


        /// <summary>
        /// The base constructor has already started the route-check timer and filled _ErrorDic. The
        /// address is normalized through IPAddress.Parse before it is stored.
        /// </summary>
        protected BaseSocketComm(string ipAddr, int port, ProtocolType protocolType, int localPort = 0)
        {
            _LocalPort = localPort;
            try
            {
                var addr = System.Net.IPAddress.Parse(ipAddr);
                IPAddress = addr.ToString();
            }
            catch (Exception ex)
            {
                // On an unparsable address the constructor only logs and returns: Port and
                // ProtocolType stay unset and no connect is started.
                ScadaExtersion.PrintDebugLine($"{CommInfo}\r\n {ex}"); return;
            }

            Port = port;
            ProtocolType = protocolType;

            CommInfo = $"{protocolType}:{IPAddress}:{port}({RespondTimeOut},{MinInterval})";
            BeginConnect();
        }

        #endregion ctor

        /// <summary>
        /// Completion callback for BeginReceive. The socket arrives as the async state. UDP sockets
        /// are read even when they report not connected.
        /// </summary>
        protected void SocketReceived(IAsyncResult ar)
        {

            Socket socket = (Socket)ar.AsyncState;

            try
            {
                if ( socket.Connected ||socket.ProtocolType== ProtocolType.Udp)
                {
                    int bytesRead = socket.EndReceive(ar);
                    if (bytesRead > 0)
                    {
                        // Called before the append, so stale leftovers are discarded first.
                        OnBeginDataReceive();
                        byte[] newbytes = new byte[bytesRead];
                        // Copy out because SocketBuff is handed straight back to the next
                        // BeginReceive.
                        Array.Copy(SocketBuff, 0, newbytes, 0, bytesRead);
                        ReceiveBuffer.AddRange(newbytes);
                        if (!IsDisposed)
                        {
                            // Re-armed before OnDataReceived runs, so more data can be received
                            // while handlers are still working.
                            socket?.BeginReceive(SocketBuff, 0, SocketBuff.Length, SocketFlags.None, new AsyncCallback(SocketReceived), socket);
                        }
                        LastDataReceivedTime = DateTime.UtcNow;
                        OnDataReceived(new DataArrived() { ArrivedDataCount = bytesRead});

                    }
                    else  if (!SocketEx.IsConnected(socket))
                    {
                        // Zero bytes on a socket that is no longer connected means the remote side
                        // closed the connection.
                        OnUnConnected();

                        ExceptionHannder(socket);
                    }
                }
                else
                {
                    OnUnConnected();

                    ExceptionHannder(socket);
                }
            }
            catch (Exception ex)
            {
                SocketException ss = ex as SocketException;

                // 10054 is the Winsock "connection reset by peer" code. It is logged as a short
                // disconnect message; other exceptions are logged in full.
                if (ss != null && ss.ErrorCode == 10054)
                {
                   
                    ScadaExtersion.PrintDebugLine(this.CommInfo + " disconnected!");
                }
                else
                {
                    ScadaExtersion.PrintDebugLine($"{CommInfo}\r\n {ex}");
                }
                OnUnConnected();
                ExceptionHannder(socket);
            }
        }

        /// <summary>
        /// Marks the channel UnConnect. Unless paused or disposed, it disposes the socket, waits 5
        /// s in 100 ms steps and calls BeginConnect. All of this runs on the receive callback
        /// thread.
        /// </summary>
        private void ExceptionHannder(Socket socket)
        {
            ConnectState = ConnectStates.UnConnect;

            if (!IsPaused && !IsDisposed)
            {
                //重新获取一个socket进行连接并接收数据
                socket?.Dispose();


                for (int i = 0; i < 50; i++)
                {
                    Thread.Sleep(100);
                    if (IsDisposed)
                    {
                        return;
                    }
                }

                BeginConnect();
            }
        }

        #region 连接服务器
        internal virtual void BeginConnect()
        {
            // Under lock(this), IsTryConnecting lets only one TryConnect loop run at a time; a
            // second caller only logs and returns.
            lock (this)
            {
                if (!IsTryConnecting)
                {
                    IsTryConnecting = true;
                }
                else 
                {
                    ScadaExtersion.PrintDebugLine(CommInfo + " connection is trying");
                    return;
                }
                
            }
            Task.Factory.StartNew(TryConnect);
        }

        /// <summary>
        /// Runs on a pool thread and retries every 5 s until connected, paused, simulated or
        /// disposed. IsTryConnecting is cleared on the connected, simulated and paused exits.
        /// </summary>
        private void TryConnect()
        {
            // State is computed once here. Inside the loop it is only read, but the base
            // route-check timer can still change it.
            State = RouteOK()? CommWayState.Good: CommWayState.Bad;
            while (!IsDisposed)
            {
                try
                {
                    // Limits the "try connecting" log to at most one line per minute.
                    if ((DateTime.UtcNow - LastPrintConnectLogTime).TotalMinutes > 1)
                    {
                        ScadaExtersion.PrintDebugLine($"{CommInfo} try connecting…… ,  CommState:{State} ");
                        LastPrintConnectLogTime = DateTime.UtcNow;
                    }

                    if (State == CommWayState.Good && !IsPaused)
                    {
                        OnBeginConnect();

                        if (GetNewSocket() is Socket socket)
                        {
                            // Taking the lock means a concurrent Dispose either runs first, in
                            // which case the new socket is closed, or waits until the socket is
                            // fully installed.
                            lock (this)
                            {
                                if (IsDisposed)
                                {
                                    SocketEx.SafeClose(socket);
                                }
                                else
                                {
                                    LocalPoint = socket.LocalEndPoint as IPEndPoint;

                                    // For UdpComm instances, RemotePoint is not taken from the
                                    // socket.
                                    if (!(this is UdpComm))
                                    {
                                        //设置远程点，关联socket

                                        RemotePoint = socket.RemoteEndPoint as IPEndPoint;
                                    }
                                    socket.BeginReceive(SocketBuff, 0, SocketBuff.Length, SocketFlags.None, new AsyncCallback(SocketReceived), socket);

                                    ScadaExtersion.PrintDebugLine($"{CommInfo} connected success,local {LocalPoint},remote {RemotePoint}");
                                    // Adopts the actual remote address and port, which also
                                    // rebuilds CommInfo.
                                    if (RemotePoint != null)
                                    {
                                        IPAddress = RemotePoint.Address.ToString();
                                        Port = RemotePoint.Port;
                                    }
                                    // The Socket setter derives ConnectState from
                                    // socket.Connected. The explicit assignment that follows
                                    // forces Connected in every case.
                                    Socket = socket;
                                    ConnectState = ConnectStates.Connected;

                                    IsTryConnecting = false;
                                }
                            }
                            break;
                        }
                    }

                    // Simulated mode marks the channel connected on the first pass, whether or not
                    // a socket was obtained.
                    if (Simulated)
                    {
                        ConnectState = ConnectStates.Connected;
                        IsTryConnecting = false;
                        break;
                    }

                    if (IsPaused)
                    {
                        IsTryConnecting = false;
                        break;
                    }

                    // Waits 5 s between attempts. Pausing ends the loop at once; on dispose the
                    // socket is closed and the while condition ends the loop.
                    for (int i = 0; i < 50; i++)
                    {
                        Thread.Sleep(100);
                        if (IsPaused)
                        {
                            //尝试连接中断了
                            IsTryConnecting = false;
                            return;
                        }
                        if (IsDisposed)
                        {
                            SocketEx.SafeClose(Socket);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ScadaExtersion.PrintDebugLine($"{CommInfo}\r\n {ex}");
                }
            }
        }

        /// <summary>
        /// 创建新的TCP客户端连接
        /// </summary>
        protected virtual Socket GetNewSocket()
        {
            // The default returns null, so this class never connects on its own and keeps retrying
            // every 5 s.
            return null;
        }



        #endregion 连接服务器

        /// <summary>
        /// 暂停服务
        /// </summary>
        public override void Pause()
        {
            // While a connect is in progress, only ConnectLock is signaled. Otherwise the socket
            // is closed, and when its pending receive then fails, ExceptionHannder sees IsPaused
            // and does not reconnect.
            lock (this)
            {
                IsPaused = true;
                if (IsTryConnecting)
                {
                    ConnectLock.Set();
                }
                else
                {
                    Trace.WriteLine(CommInfo + " PAUSE");
                    SocketEx.SafeClose(Socket);
                }
            }
        }

        /// <summary>
        /// 恢复服务
        /// </summary>
        public override void Resume()
        {
            lock (this)
            {
                // Clears the pause flag, then starts connecting outside the lock; BeginConnect
                // takes the lock again itself.
                if (IsPaused)
                {
                    IsPaused = false;//服务标志
                }
            }
            BeginConnect();

        }

        #endregion 方法
        internal override void InitErrorDic()
        {
            // Runs from the base constructor, before the fields of this class are assigned in its
            // constructor body.
            _ErrorDic.Add(1000, "buffer 为 null");
            _ErrorDic.Add(1002, "尝试访问套接字时发生错误");
            _ErrorDic.Add(1003, "socket 已经关闭");
            _ErrorDic.Add(1004, "本地主机地址不存在");
            _ErrorDic.Add(1005, "连接建立不成功或者连接已断开");
        }

        #region 通讯接口定义



        public override bool RouteOK()
        {
            return true;
        }

        /// <summary>
        /// Reads and throws away anything waiting in the socket, then empties ReceiveBuffer, so a
        /// stale reply cannot be matched to the next request.
        /// </summary>
        internal void ClearBuff()
        {
            byte[] flushData = new byte[1024];

            while ((Socket?.Connected??false)&&Socket?.Available > 0)
            {
                int receiveCount = Socket.Receive(flushData);
            }
            ReceiveBuffer.Clear();
        }


        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            // Without this reset, ReceiveByte could return at once on an earlier signal instead of
            // waiting for the reply.
            SocketWait.Reset();
            ClearBuff();
            if (Socket != null)
            {
                if (SocketEx.IsConnected(Socket) || Socket.ProtocolType==ProtocolType.Udp)
                {
                    try
                    {

                        int result = 0;
                        if (Socket.ProtocolType == ProtocolType.Udp)
                        {
                            // UDP sends to IPAddress:Port, parsing the address again on each call.
                            result = Socket.SendTo(bytes.ToArray<byte>(),new IPEndPoint(System.Net.IPAddress.Parse(IPAddress), Port));
                        }
                        else
                        {
                            result = Socket.Send(bytes.ToArray<byte>());
                        }
                        // A short send is logged and reported as failure, and the counters are not
                        // updated.
                        if (result != bytes.Count())
                        {
                            ScadaExtersion.PrintDebugLine($"{CommInfo} socket 发送字节数和要发送的字节数不匹配");
                        }
                        else
                        {
                            SendCount += result;
                            SendPackagesCount++;
                            return true;
                        }

                    }
                    catch (Exception ex)
                    {
                        ScadaExtersion.PrintDebugLine($"{CommInfo}\r\n {ex}");
                    }
                    return false;
                }
            }
            // Only the no-socket or TCP-disconnected case counts a missed response, so repeated
            // sends on a dead link can trigger Restart. Exceptions return false without counting.
            NoResponseCnt++;
            return false;
        }

        #endregion 通讯接口定义

        #region Dispose

        public override void Dispose()
        {
            // Holding the lock keeps Dispose from running in the middle of TryConnect installing a
            // socket, and the IsDisposed check makes repeated calls do nothing.
            lock (this)
            {
                if (IsDisposed)
                {
                    return;
                }

                base.Dispose();                

                ConnectLock.Set();
                SocketEx.SafeClose(Socket);                

            }
        }

        #endregion Dispose

        #region Restart

        /// <summary>
        /// 重启服务
        /// </summary>
        public override void Restart()
        {
            lock (this)
            {
                // A restart is skipped while a connect is in progress. The lock is held for the
                // whole 3 s base Restart, so Pause, BeginConnect and Dispose on other threads
                // wait; calls on this thread re-enter the lock.
                if (IsTryConnecting)
                {
                    return;
                }
                base.Restart();
            }
        }

        #endregion Restart
        /// <summary>
        /// Guarded by lock(this) in BeginConnect; it is true while a TryConnect loop owns the
        /// connect attempt.
        /// </summary>
        private bool IsTryConnecting { get; set; }
    }
}
