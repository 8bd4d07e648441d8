/*
 * Provides the shared machinery for a byte-oriented communication channel: a receive buffer that
 * subclasses fill, blocking request/response reads, event-driven frame extraction, and periodic
 * route health checks. Subclasses append incoming bytes to ReceiveBuffer, then call
 * OnBeginDataReceive and OnDataReceived. OnDataReceived wakes blocked readers through SocketWait
 * and, when ResponseInfos is set, cuts complete frames off the buffer and raises DataReceived.
 * Callers use the ReadBytes overloads, which take _communicationLock so that only one exchange
 * runs at a time. A 3 s one-shot timer re-runs RouteOK to update State, and repeated failed
 * receives counted in NoResponseCnt trigger Restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SCADA.Comm
{
    /// <summary>
    /// 通讯方式基类
    /// </summary>
    public abstract class BaseComm : BaseNotifyPropertyChanged, IComm, IDisposable
    {
        /// <summary>
        /// Byte and packet totals. The send pair is raised by subclasses after a full send;
        /// OnDataReceived raises the receive pair by the arrived byte count and by one per arrival.
        /// </summary>
        public long SendCount { get; protected set; } = 0;

        public long ReceiveCount { get; protected set; } = 0;

        public long SendPackagesCount { get; protected set; } = 0;

        public long ReceivePackagesCount { get; protected set; } = 0;

        /// <summary>
        /// The last ResponseInfo handed to a receive path; it is kept so that Dispose can dispose
        /// it.
        /// </summary>
        ResponseInfo CurrentResponseInfo;

        public string CommId { get; set; }

        /// <summary>
        /// The obsolete attribute has its error flag set to true, so any code that references EFs
        /// fails to compile; ResponseInfos is the replacement.
        /// </summary>
        [Obsolete("已经被 List<ResponseInfo> ResponseInfos { get; set; } 取代", true)]

        public List<CommEndFlag> EFs { get; set; }

        /// <summary>
        /// When true, the connect loop in BaseSocketComm reports Connected without creating any
        /// socket.
        /// </summary>
        public bool Simulated { get; set; } = false;

        private int _minInterval = 0;

        /// <summary>
        /// Frame descriptions that OnDataReceived tries after each arrival. When null or empty, an
        /// arrival only wakes blocking readers and DataReceived is never raised.
        /// </summary>
        public List<ResponseInfo> ResponseInfos { get; set; }

        public int ReconnectTime { get; set; } = 10000;

        #region 发送时间间隔

        /// <summary>
        /// 最大时间间隔(发送时间间隔)
        /// </summary>
        public int MinInterval
        {
            get { return _minInterval; }
            set
            {
                _minInterval = value;
                OnPropertyChanged("MinInterval");
                // The setter also calls OnCommInfoChanged, because BaseSocketComm puts this value
                // into CommInfo.
                OnCommInfoChanged();
            }
        }

        #endregion 发送时间间隔

        #region 接收

        /// <summary>
        /// Value in milliseconds, default 500. It is the wait in ReceiveByte, the idle window in
        /// the ReceiveBytes loops, the budget passed to CheckResponseInfo, and the staleness limit
        /// in OnBeginDataReceive.
        /// </summary>
        private int _respondTimeOut = 500;

        /// <summary>
        /// 响应超时时间
        /// </summary>
        public int RespondTimeOut
        {
            get { return _respondTimeOut; }
            set
            {
                _respondTimeOut = value;
                OnPropertyChanged("RespondTimeOut");
                OnCommInfoChanged();
            }
        }

        /// <summary>
        /// Hook that is empty here. BaseSocketComm overrides it to rebuild CommInfo when the
        /// address, port or timing values change.
        /// </summary>
        internal virtual void OnCommInfoChanged() { }
        /// <summary>
        /// Subclasses set this after each arrival. OnBeginDataReceive compares against it to decide
        /// whether bytes still in the buffer are stale.
        /// </summary>
        internal DateTime LastDataReceivedTime { get; set; }
        public event EventHandler<DataReceivedEventArg> DataReceived;
        public event EventHandler<BeginDataReceiveEventArg> BeginDataReceive;

        public virtual void OnBeginConnect()
        {

        }

        /// <summary>
        /// Raises Connected with null event args.
        /// </summary>
        public virtual void OnConnected()
        {
            Connected?.Invoke(this, null);
        }

        public virtual void OnUnConnected()
        { }

        /// <summary>
        /// Counts consecutive failed receives. Example: the 11th failure sets the value to 11,
        /// which is above 10. If State is Good, Restart runs on the calling thread, blocking about
        /// 3 s in the base implementation, and only afterwards is the count reset to 0. While State
        /// is Bad the count keeps growing and no restart happens.
        /// </summary>
        protected int NoResponseCnt
        {
            get { return _NoReponseCnt; }
            set
            {
                _NoReponseCnt = value;
                if (_NoReponseCnt > 10)
                {
                    if (State == CommWayState.Good)
                    {
                        Restart();
                        _NoReponseCnt = 0;
                    }
                }

            }
        }
        #endregion 接收
        /// <summary>
        /// Shared first-in, first-out byte store. Subclasses append at the end, readers remove from
        /// index 0, and OnBeginDataReceive locks on it while discarding stale data.
        /// </summary>
        public ConcurrentList<byte> ReceiveBuffer { get; protected set; } = new ConcurrentList<byte>();

        public event EventHandler Connected;
        private int _NoReponseCnt = 0;
        public event EventHandler<ConnectStateChangedEventArgs> ConnectStateChanged;

        /// <summary>
        /// The event args carry only the new state and the reason; oldState is available only to
        /// overrides.
        /// </summary>
        protected virtual void OnConnectStateChanged(ConnectStates state, ConnectStates oldState, string reason)
        {
            ConnectStateChanged?.Invoke(this, new ConnectStateChangedEventArgs() { ConnectState = state, Reason = reason });
        }

        /// <summary>
        /// Set and cleared by the subclass Pause and Resume implementations.
        /// </summary>
        protected bool IsPaused { get; set; }

        #region 析构函数

        #region Dispose

        public bool IsDisposed { get; set; } = false;

        /// <summary>
        /// IsDisposed is set before anything else, so the receive loops, Restart, the waits in
        /// CheckCommSate and the route timer handler all see it and stop. A second call does
        /// nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                _communicationInterval.Enabled = false;
                _communicationInterval.Elapsed -= CommunicationInterval_Elapsed;
                CurrentResponseInfo?.Dispose();
                tm_CheckRoute.Enabled = false;
                tm_CheckRoute.Dispose();
            }
        }




        #endregion Dispose

        #endregion 析构函数


        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body. It can rely only on field initializers, such as _ErrorDic.
        /// </summary>
        internal virtual void InitErrorDic()
        {
        }
        /// <summary>
        /// Maps failure codes to text descriptions for both GetErrorDes overloads.
        /// </summary>
        internal Dictionary<int, string> _ErrorDic = new Dictionary<int, string>();

        #region 方法

        /// <summary>
        /// Polled by the route-check timer and by BaseSocketComm.TryConnect to decide State.
        /// </summary>
        public abstract bool RouteOK();
        public abstract bool SendBytes(IEnumerable<byte> bytes);

        public string CommInfo
        {
            get; protected set;
        }

        /// <summary>
        /// If the buffer is empty, blocks on SocketWait for up to RespondTimeOut ms until
        /// OnDataReceived signals. It then returns the oldest byte, or null if the buffer is still
        /// empty. Example: with the default 500 and no traffic, the call returns null after about
        /// 500 ms.
        /// </summary>
        public virtual byte? ReceiveByte()
        {
            if (ReceiveBuffer.Count <= 0)
            {
                SocketWait.WaitOne(RespondTimeOut);
            }
            if (ReceiveBuffer.Count > 0)
            {
                if (ReceiveBuffer.Count == 1) //已经是最后一个数据，要清除标志 ，防止多等一次，浪费100ms
                {
                    SocketWait.Reset();
                }
                return ReceiveBuffer.GetAndRemoveAt(0);
            }
            return null;
        }

        /// <summary>
        /// A snapshot count; another thread may append to or remove from the buffer at any moment.
        /// </summary>
        public virtual int BytesToRead()
        {
            return ReceiveBuffer.Count;
        }
        /// <summary>
        /// Manual-reset "data arrived" signal. OnDataReceived sets it; ReceiveByte resets it when
        /// taking the last byte, and BaseSocketComm.SendBytes resets it before each send.
        /// </summary>
        protected ManualResetEvent SocketWait { get; set; } = new ManualResetEvent(false);

        #endregion 方法


        /// <summary>
        /// One-shot 10 ms timer started by InitTimer. Its single Elapsed event sets
        /// _communicationLock once.
        /// </summary>
        internal Timer _communicationInterval = new Timer(10);
        /// <summary>
        /// 设置此信号表示当前是空闲的,可以启动下一次刷新
        /// </summary>
        internal AutoResetEvent _communicationLock = new AutoResetEvent(true);
        /// <summary>
        /// Starts ten minutes in the past, so the first connect-attempt log in BaseSocketComm
        /// prints at once instead of after a minute.
        /// </summary>
        protected DateTime LastPrintConnectLogTime { get; set; } = DateTime.UtcNow.AddMinutes(-10);

        #region ctor

        /// <summary>
        /// Field initializers have already run at this point. The first route check is queued on a
        /// pool thread after 10 ms, so State is set without waiting for the 3 s timer.
        /// </summary>
        protected BaseComm()
        {
            InitTimer();
            InitErrorDic();
            // With AutoReset false, the handler re-enables the timer itself after each check, so
            // checks never overlap. A healthy route adds up to 2 s of waiting inside
            // CheckCommSate, so checks then run about every 5 s.
            tm_CheckRoute = new Timer(3000) { AutoReset = false, Enabled = true };

            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(10);
                CheckCommSate();
            });

            tm_CheckRoute.Elapsed += (object s, ElapsedEventArgs e) =>
              {
                  if (!IsDisposed)
                  {
                      try
                      {
                          CheckCommSate();

                      }
                      catch (Exception)
                      {
                          // After a failed check, the handler waits 2 s before re-arming, giving
                          // about 5 s between failing attempts.
                          Thread.Sleep(2000);
                      }
                      if (!IsDisposed)
                      {
                          tm_CheckRoute.Enabled = true;
                      }
                  }
              };
        }

        /// <summary>
        /// A Good result is written only when it differs from State; a Bad result is always
        /// written. On Good, the method then sleeps 2 s in 100 ms steps and exits early if the
        /// object is disposed.
        /// </summary>
        private void CheckCommSate()
        {
            CommWayState newState = RouteOK() ? CommWayState.Good : CommWayState.Bad;
            if (newState == CommWayState.Good)
            {
                if (State != newState)
                {
                    State = newState;
                }

                for (int i = 0; i < 20; i++)
                {
                    if (IsDisposed)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }

            }
            else
            {
                State = newState;
            }

        }

        #endregion ctor



        #region 异步通信核心

        /// <summary>
        /// Releases one waiter on _communicationLock, or leaves the event signaled if nobody is
        /// waiting.
        /// </summary>
        private void CommunicationInterval_Elapsed(object sender, ElapsedEventArgs e)
        {
            _communicationLock.Set();
        }



        #endregion 异步通信核心

        #region 定时器

        /// <summary>
        /// AutoReset false makes the 10 ms timer fire exactly once after construction.
        /// </summary>
        internal void InitTimer()
        {
            _communicationInterval.AutoReset = false;
            _communicationInterval.Enabled = true;
            _communicationInterval.Elapsed += CommunicationInterval_Elapsed;
        }

        #endregion 定时器

        /// <summary>
        /// Takes the code from the given comm but looks it up in this instance's dictionary.
        /// Returns null when the code is 0 or negative.
        /// </summary>
        internal string GetErrorDes(IComm iCommuication)
        {
            if (iCommuication.FailCode > 0)
            {
                return _ErrorDic[iCommuication.FailCode];
            }

            return null;
        }



        /// <summary>
        /// Uses an idle window: t is reset whenever a byte arrives that does not complete the
        /// frame. Example: with RespondTimeOut 500, bytes arriving at 0, 300 and 700 ms are all
        /// accepted, because each gap is under 500. The loop also ends on dispose or a non-zero
        /// FailCode. Partial data is still returned.
        /// </summary>
        internal List<byte> ReceiveBytes(CommEndFlag EF)
        {
            List<byte> messagebody = new List<byte>();
            bool isCompleted = false;
            DateTime t = DateTime.UtcNow;
            while (!IsDisposed && FailCode == 0 && (BytesToRead() > 0 || (DateTime.UtcNow - t).TotalMilliseconds < RespondTimeOut))
            {
                byte? fromDevice = ReceiveByte();
                if (fromDevice != null)
                {

                    messagebody.Add(fromDevice.Value);
                    if (EF.CheckEndFlag(messagebody))
                    {
                        isCompleted = true;
                        break;
                    }
                    else
                    {
                        t = DateTime.UtcNow;
                    }
                }
                else
                {
                    // ReceiveByte has already waited for data, so this short pause only spaces out
                    // the rechecks of the loop condition.
                    Thread.Sleep(10);
                }
            }

            // Counting the failure may trigger Restart through the NoResponseCnt setter.
            if (!isCompleted)
            {
                NoResponseCnt++;
            }
            else
            {
                NoResponseCnt = 0;
            }


            return messagebody;
        }

        /// <summary>
        /// Stops at the first byte where any of the flags matches. Timing uses
        /// Environment.TickCount in milliseconds, and NoResponseCnt is left unchanged whether or
        /// not a flag matched.
        /// </summary>
        internal List<byte> ReceiveBytes(List<CommEndFlag> efs)
        {
            List<byte> messagebody = new List<byte>();


            byte? fromDevice = null;
            int t0 = Environment.TickCount;
            while (!IsDisposed && FailCode == 0 && (BytesToRead() > 0 || Environment.TickCount - t0 < RespondTimeOut))
            {
                fromDevice = ReceiveByte();
                if (fromDevice != null)
                {

                    messagebody.Add(fromDevice.Value);
                    if (efs.Exists(t => t.CheckEndFlag(messagebody)))
                    {
                        break;
                    }
                    else
                    {
                        // Each new byte that does not end the frame restarts the RespondTimeOut
                        // window.
                        t0 = Environment.TickCount;
                    }
                }
            }



            return messagebody;
        }


        #region CommFailCode

        /// <summary>
        /// A non-zero value ends the ReceiveBytes loops immediately.
        /// </summary>
        public int FailCode { get { return (int)_commFailCode; } }
        public CommErrors _commFailCode;

        #endregion CommFailCode

        #region State

        /// <summary>
        /// Good or Bad according to RouteOK. It is written by the route check and by
        /// BaseSocketComm.TryConnect, and NoResponseCnt restarts the channel only while it is Good.
        /// </summary>
        public CommWayState State { get; internal set; }

        #endregion State

        #region ConnectState

        /// <summary>
        /// PropertyChanged and ConnectStateChanged are raised only on a real change; assigning the
        /// current value raises nothing.
        /// </summary>
        public virtual ConnectStates ConnectState
        {
            get { return _ConnectState; }
            set
            {
                if (value != _ConnectState)
                {
                    ConnectStates oldState = _ConnectState;
                    _ConnectState = value;

                    OnPropertyChanged("ConnectState");
                    OnConnectStateChanged(_ConnectState, oldState, "");
                }
            }
        }

        private ConnectStates _ConnectState;

        #endregion ConnectState

        /// <summary>
        /// One-shot route-check timer created in the constructor and re-armed by its own handler.
        /// </summary>
        internal Timer tm_CheckRoute;

        /// <summary>
        /// Attaches the shared buffer so CheckResponseInfo can inspect it. On success, exactly
        /// readCount bytes are removed from the front and returned, and any later bytes stay for
        /// the next frame. On failure the method counts a missed response and returns null.
        /// </summary>
        internal List<byte> ReceiveBytes(ResponseInfo responseInfo)
        {
            if (IsDisposed)
            {
                return null;
            }
            responseInfo.ReceiveBuffer = ReceiveBuffer;

            CurrentResponseInfo = responseInfo;

            if (responseInfo.CheckResponseInfo(RespondTimeOut, out int readCount))
            {
                NoResponseCnt = 0;
                return ReceiveBuffer.GetAndRemoveRange(0, readCount).ToList();
            }
            else
            {
                NoResponseCnt++;
                return null;
            }
        }

        /// <summary>
        /// Tries each candidate in order, passing RespondTimeOut to each, and the first success
        /// wins. If none succeeds it returns null without counting a failure; an empty sequence
        /// returns null at once.
        /// </summary>
        public List<byte> ReceiveBytes(IEnumerable<ResponseInfo> responseInfos)
        {
            foreach (var responseInfo in responseInfos)
            {
                responseInfo.ReceiveBuffer = ReceiveBuffer;
                CurrentResponseInfo = responseInfo;
                if (responseInfo.CheckResponseInfo(RespondTimeOut, out int readCount))
                {
                    NoResponseCnt = 0;
                    return ReceiveBuffer.GetAndRemoveRange(0, readCount).ToList();
                }
                else if (IsDisposed)
                {
                    return null;
                }
            }

            return null;
        }

        #region GetErrorDes

        /// <summary>
        /// Returns null when the code is 0 or below, or when the code has no entry in _ErrorDic.
        /// </summary>
        public string GetErrorDes()
        {
            if (_commFailCode > 0 && _ErrorDic.ContainsKey((int)_commFailCode))
            {
                return _ErrorDic[(int)_commFailCode];
            }

            return null;
        }

        #endregion GetErrorDes

        #region ReadBytes

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="bytesToSend">要发送的数据</param>
        /// <param name="ef">结束标志</param>
        /// <returns>接收到的数据</returns>
        [Obsolete("已经被 ReceiveBytes(ResponseInfo responseInfo) 取代")]
        public virtual List<byte> ReadBytes(List<byte> bytesToSend, CommEndFlag ef)
        {
            if (IsDisposed)
            {
                return null;
            }
            try
            {
                // Blocks until no other ReadBytes holds the channel. The finally block releases it
                // even when an exception is thrown.
                _communicationLock.WaitOne();
                List<byte> responseBytes = new List<byte>();

                // The receive runs only if the send succeeded; otherwise the result is an empty
                // list rather than null.
                if (SendBytes(bytesToSend))
                {
                    responseBytes = ReceiveBytes(ef);
                }
                return responseBytes;
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                return null;
            }
            finally
            {
                _communicationLock.Set();
            }
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="bytesToSend">要发送的数据</param>
        /// <param name="responseInfo">响应信息</param>
        /// <returns>接收到的数据</returns>
        public virtual List<byte> ReadBytes(List<byte> bytesToSend, ResponseInfo responseInfo)
        {
            if (IsDisposed)
            {
                return null;
            }
            //如果通讯比较慢，将会导致Timeout，而使上下文不同，或者产生不可预知的错误
            try
            {
                _communicationLock.WaitOne();
                // The send result is not checked, so the receive runs either way. The lock is
                // released by hand on both the normal path and the catch path.
                SendBytes(bytesToSend);

                List<byte> responseBytes = ReceiveBytes(responseInfo);
                _communicationLock.Set();
                return responseBytes;
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                _communicationLock.Set();
                return null;
            }
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="ef">结束标志</param>
        /// <returns>接收到的数据</returns>
        public virtual List<byte> ReadBytes(CommEndFlag ef)
        {
            //注意，这个方法并没有发送数据，所以不能叫ReadBytes

            var responseBytes = new List<byte>();

            try
            {
                // Taking the lock keeps this receive-only read from interleaving with another
                // caller's send-and-receive exchange.
                _communicationLock.WaitOne();
                responseBytes = ReceiveBytes(ef);
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                return null;
            }
            finally
            {
                _communicationLock.Set();
            }

            return responseBytes;
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="responseInfo">响应信息</param>
        /// <returns>接收到的数据</returns>
        public virtual List<byte> ReadBytes(ResponseInfo responseInfo)
        {
            //注意，这个方法并没有发送数据，所以不能叫ReadBytes
            var responseBytes = new List<byte>();
            if (IsDisposed)
            {
                return null;
            }
            try
            {
                _communicationLock.WaitOne();
                responseBytes = ReceiveBytes(responseInfo);
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                return null;
            }
            finally
            {
                _communicationLock.Set();
            }

            return responseBytes;
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="bytesToSend">要发送的数据</param>
        /// <param name="efs">结束标志</param>
        /// <returns>接收到的数据</returns>
        public List<byte> ReadBytes(List<byte> bytesToSend, List<CommEndFlag> efs)
        {
            if (IsDisposed)
            {
                return null;
            }
            try
            {
                _communicationLock.WaitOne();
                // Same pattern as the ResponseInfo variant: send, receive whatever ends with any
                // flag, then release the lock on either path.
                SendBytes(bytesToSend);
                List<byte> responseBytes = ReceiveBytes(efs);
                _communicationLock.Set();
                return responseBytes;
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                _communicationLock.Set();
                return null;
            }
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="bytesToSend">要发送的数据</param>
        /// <param name="responseInfos">响应信息</param>
        /// <returns>接收到的数据</returns>
        public List<byte> ReadBytes(List<byte> bytesToSend, List<ResponseInfo> responseInfos)
        {
            if (IsDisposed)
            {
                return null;
            }
            //如果通讯比较慢，将会导致Timeout，而使上下文不同，或者产生不可预知的错误
            try
            {
                _communicationLock.WaitOne();
                // The reply is matched against each ResponseInfo in turn; see
                // ReceiveBytes(IEnumerable<ResponseInfo>).
                SendBytes(bytesToSend);

                List<byte> responseBytes = ReceiveBytes(responseInfos);
                _communicationLock.Set();
                return responseBytes;
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                _communicationLock.Set();
                return null;
            }
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="efs">结束标志</param>
        /// <returns>接收到的数据</returns>
        public List<byte> ReadBytes(List<CommEndFlag> efs)
        {
            //注意，这个方法并没有发送数据，所以不能叫ReadBytes

            if (IsDisposed)
            {
                return null;
            }

            List<byte> responseBytes=new List<byte>();

                try
                {
                    // Receive-only read under the channel lock; the finally block releases the
                    // lock on every path.
                    _communicationLock.WaitOne();
                    responseBytes = ReceiveBytes(efs);
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                    return null;
                }
                finally
                {
                    _communicationLock.Set();
                }
            

            return responseBytes;
        }

        /// <summary>
        /// 这是个阻塞方法
        /// </summary>
        /// <param name="responseInfos">响应信息</param>
        /// <returns>接收到的数据</returns>
        public List<byte> ReadBytes(List<ResponseInfo> responseInfos)
        {
            if (IsDisposed)
            {
                return null;
            }
            List<byte> responseBytes = new List<byte>();
            //注意，这个方法并没有发送数据，所以不能叫ReadBytes
            try
            {
                // Receive-only read against several response descriptions; returns null if none
                // matches.
                _communicationLock.WaitOne();
                responseBytes = ReceiveBytes(responseInfos);
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                return null;
            }
            finally
            {
                _communicationLock.Set();
            }

            return responseBytes;
        }

        #endregion ReadBytes

        /// <summary>
        /// 重启服务
        /// </summary>
        public virtual void Restart()
        {
            // Calls Pause, waits 3 s in 100 ms steps, then calls Resume. If the object is disposed
            // during the wait, it returns without calling Resume.
            if (!IsDisposed)
            {
                Pause();
                for (int i = 0; i < 30; i++)
                {
                    Thread.Sleep(100);
                    if (IsDisposed)
                    {
                        return;
                    }
                }
                Resume();
            }

        }

        public abstract void Pause();

        public abstract void Resume();


        /// <summary>
        /// Subclasses call this before appending new bytes, so the age check measures the gap since
        /// the previous arrival. Example: with RespondTimeOut 500 and 3 bytes left from an arrival
        /// 800 ms ago, those 3 bytes are logged and discarded.
        /// </summary>
        public virtual void OnBeginDataReceive()
        {
            List<byte> AllData;
            lock (ReceiveBuffer)
            {
                //如果超时了处理接收数据
                if (((DateTime.UtcNow - LastDataReceivedTime).TotalMilliseconds > RespondTimeOut) && ReceiveBuffer.Count > 0)
                {
                    var rb = ReceiveBuffer.GetAll();
                    ScadaExtersion.PrintDebugLine(CommInfo + " 数据因为超时而丢弃,丢弃的数据是 " + rb.ByteToHexStr());
                    ReceiveBuffer.Clear();
                }
            }
            // Handlers receive the buffer contents as they stand before the new arrival is
            // appended.
            AllData = ReceiveBuffer.GetAll();
            BeginDataReceive?.Invoke(this, new BeginDataReceiveEventArg() { BufferData = AllData });
        }

        /// <summary>
        /// Updates the receive counters and sets SocketWait so that blocked ReceiveByte callers
        /// wake up.
        /// </summary>
        protected void OnDataReceived(DataArrived newDatas)
        {
            ReceiveCount += newDatas.ArrivedDataCount;
            ReceivePackagesCount++;

            //激活接收
            SocketWait.Set();

            if (ResponseInfos?.Count > 0)
            {
                foreach (var responseInfo in ResponseInfos)
                {
                    responseInfo.ReceiveBuffer = ReceiveBuffer;

                    CurrentResponseInfo = responseInfo;

                    // Passes 1 as the timeout and loops, so every complete frame already in the
                    // buffer is extracted. Two frames in one arrival raise DataReceived twice.
                    while (responseInfo.CheckResponseInfo(1, out int readCount))
                    {
                        var receivedata = ReceiveBuffer.GetAndRemoveRange(0, readCount).ToList();

                        DataReceived?.Invoke(this, new DataReceivedEventArg() { ReceivedData = receivedata, ResponseInfo = responseInfo });

                    }
                }
            }
        }
    }
}
