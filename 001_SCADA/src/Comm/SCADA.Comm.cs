/*
 * Decides when a reply collected in a receive buffer is complete, and runs a serial port that
 * collects such replies. ResponseInfo does not fill its ReceiveBuffer itself. For its ResponseType
 * it polls that buffer every 10 ms until a byte count, an end-flag sequence or a two-stage mix of
 * both is met, or until the timeout passes or Dispose is called, and it reports through dataCount
 * how many bytes form the reply. SerialComm opens its port on a background thread that retries
 * about every 3 s, and it appends bytes from the port's DataReceived event to its ReceiveBuffer.
 * Each send clears both the port input buffer and that ReceiveBuffer, so the next check starts at
 * index 0, and any failed send marks the connection UnConnect.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace SCADA.Comm
{
    /// <summary>
    /// 数据通过响应事件
    /// </summary>
    public class ResponseInfo
    {
        /// <summary>
        /// 委托-当通过类型是ResponseType.UnKnownLength的时候，用于计算出的数据长度
        /// </summary>
        /// <param name="data">已经接收的数据</param>
        /// <returns></returns>
        public delegate int ComputeLength(byte[] data);
        /// <summary>
        /// 委托-当通讯类型是ResponseType.UnKnownFlags的时候，用于计算通过结束标记
        /// </summary>
        /// <param name="data">已经接收的数据</param>
        /// <returns></returns>
        public delegate byte[] ComputeFlags(byte[] data);

        /// <summary>
        /// 通过响应事件
        /// </summary>
        public ResponseInfo()
        {
        }

        /// <summary>
        /// 通过响应事件
        /// </summary>
        public ResponseInfo(ResponseType responseType)
        {
            // The parameterless constructor leaves ResponseType at its default enum value, so this
            // overload is how the checking strategy is chosen at creation.
            ResponseType = responseType;
        }
        /// <summary>
        /// 通过类型
        /// </summary>
        public ResponseType ResponseType { get; set; }
        /// <summary>
        /// 结束标记是数据通讯是否完成的判断标志。
        /// 当通过类型是 ResponseType.EndFlag 或者 ResponseType.FlagAndKnownLength 或者 ResponseType.FlagAndUnknownLength的时候有效
        /// </summary>
        public byte[] EndFlags { get; set; }
        /// <summary>
        /// 已知长度，用于判断一段通讯数据通讯长度是否完整。
        /// 当通过类型是 ResponseType.Length 或者 ResponseType.FlagAndKnownLength 有效。
        /// 
        /// 当通过类型是ResponseType.Length 的时候，表示整个数据的通讯长度,如果不是这么长,会一直等待,超时,则放弃了; 如果超出,会判定为数据错误，放弃;
        /// 
        /// 当通过类型是ResponseType.FlagAndKnownLength 的时候，表示结束标记之后的数据的长度, 
        /// 数据量为0-Length的时候，会不断判断是否有结束标记出现，当超时放弃,当时间没超时，有结束标记出现的时候，需判断结束标记之后的数据长度;
        /// 当结束标记之后的数据量==Length的时候,判定为通讯成功完成，当出现大于该数值的时候，会判定为通讯错误;
        /// 
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// 通过第一段数据，来计算通讯协议的数据总长度，
        ///  当 ResponseType 是 ResponseType.UnKnownLength 的时候有效
        /// </summary>
        public ComputeLength ComputeLengthFromData { get; set; }
        /// <summary>
        /// 通过第一段数据，来计算通讯协议的数据结束标记，
        /// 当 ResponseType 是 ResponseType.UnKnownFlags 的时候有效
        /// </summary>
        public ComputeFlags ComputeFlagsFromData { get; set; }
        /// <summary>
        /// 要检查的数据缓冲区
        /// </summary>
        public ConcurrentList<byte> ReceiveBuffer { get; set; }

        /// <summary>
        /// 核查数据 
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns>非通讯数据接收失败，超时，缓冲区非空表示成功，返回true，不成功返回false</returns>
        public bool CheckResponseInfo(int timeout, out int dataCount)
        {
            // Each branch either assigns dataCount or leaves it at 0. A ResponseType with no case
            // falls to default and returns false with dataCount 0.
            dataCount = 0;
            bool success = false;
            switch (ResponseType)
            {
                case ResponseType.Length:
                    // Single-stage count check from the buffer start. With Length 8, it succeeds
                    // once 8 or more bytes are buffered and reports 8.
                    success = CheckLength(0, Length, timeout, out dataCount);
                    break;
                case ResponseType.EndFlag:
                    success = CheckEndFlag(0, EndFlags, timeout, out dataCount);
                    break;
                case ResponseType.FlagAndKnownLength:
                    // Two-stage check: first the end flag from index 0, then Length more bytes
                    // after the flag.
                    success = CheckFlagAndKnownLength(EndFlags, Length, timeout, out dataCount);
                    break;
                case ResponseType.FlagAndUnknownLength:
                    // The two-stage checks below each give their second stage a fresh timeout
                    // window, so a complete reply can take up to twice the timeout.
                    success = CheckFlagAndUnknownLength(timeout, out dataCount);
                    break;
                case ResponseType.LengthAndUnknownLength:
                    success = CheckLengthAndUnknownLength(timeout, out dataCount);
                    break;
                case ResponseType.LengthAndUnknownFlag:
                    success = CheckLengthAndUnknownFlag(timeout, out dataCount);
                    break;
                case ResponseType.FlagAndUnknownFlag:
                    success = CheckFlagAndUnknownFlag(timeout, out dataCount);
                    break;
                case ResponseType.UnKnown:
                    // Waits out the whole timeout and accepts whatever has arrived.
                    success = CheckUnknown(timeout, out dataCount);
                    break;
                default:
                    break;
            }
            return success;
        }

        /// <summary>
        /// 核查数据长度
        /// </summary>
        /// <param name="checkStartIndex">要检查的数据起始下标</param>
        /// <param name="length">数据长度</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns>非通讯数据接收失败，超时，缓冲区数据量不足返回false，
        /// 缓冲区数据量满足要求返回true，传入的数值小于0，返回true，dataCount固定输出为0</returns>
        private bool CheckLength(int checkStartIndex, int length, int timeout, out int dataCount)
        {
            bool success = false;
            // Each call starts its own window, and a timeout of zero or less becomes 10000 ms.
            DateTime startTime = DateTime.UtcNow;
            DateTime endTime = startTime.AddMilliseconds(timeout <= 0 ? 10000 : timeout);
            // The count is measured from checkStartIndex, so in a second stage it counts only the
            // bytes after the first stage's data.
            dataCount = ReceiveBuffer.Count - checkStartIndex;
            while (!IsTimeout(startTime, endTime))
            {
                dataCount = ReceiveBuffer.Count - checkStartIndex;
                // Any count at or above the target succeeds, and the surplus is not reported. With
                // length 8 and 10 bytes buffered, the method returns true with dataCount 8.
                if (dataCount >= length)
                {
                    success = true;
                    break;
                }
                else if (IsTimeout(startTime, endTime))
                {
                    break;
                }
                else
                {
                    // Polls every 10 ms rather than waiting on a signal, so the latency of
                    // detecting completion is up to about 10 ms.
                    Thread.Sleep(10);
                }
            }
            if (success)
            {
                // On success dataCount is clamped to exactly length. On timeout it keeps the last
                // measured count, which is less than length.
                dataCount = length;
            }
            return success;
        }

        /// <summary>
        /// 核查数据结束标记
        /// </summary>
        /// <param name="checkStartIndex">核查起始下标</param>
        /// <param name="endFlags">通讯结束标记</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns>当结束标记为null 或者无数据，返回false
        /// 超时，接收失败返回false，
        /// 当获取结束标记成功，则返回true，dataCount表示核查起始下标至获取到的结束标记  是数据缓冲区，end标记之后的数据不检查
        /// </returns>
        private bool CheckEndFlag(int checkStartIndex, byte[] endFlags, int timeout, out int dataCount)
        {
            dataCount = 0;
            // A negative start or a missing or empty flag returns false at once, without waiting.
            if (checkStartIndex < 0 || endFlags == null || endFlags.Length == 0)
            {
                return false;
            }
            DateTime startTime = DateTime.UtcNow;
            DateTime endTime = startTime.AddMilliseconds(timeout <= 0 ? 10000 : timeout);
            // Between polls, dataCount holds the last buffer count seen, so the search reruns only
            // when new bytes arrive. Each rerun copies and scans from checkStartIndex again.
            while (!IsTimeout(startTime, endTime))
            {
                //只有收到了新数据的时候，才重新判断
                if (dataCount != ReceiveBuffer.Count)
                {
                    dataCount = ReceiveBuffer.Count;
                    byte[] checkData = new byte[dataCount - checkStartIndex];
                    ReceiveBuffer.CopyTo(checkStartIndex, checkData, 0, dataCount - checkStartIndex);
                    // Naive substring search for the first occurrence of endFlags. The loop bound
                    // keeps i + j inside checkData.
                    for (int i = 0; i < checkData.Length - endFlags.Length + 1; i++)
                    {
                        for (int j = 0; j < endFlags.Length; j++)
                        {
                            if (checkData[i + j] != endFlags[j])
                            {
                                break;
                            }
                            else if (j == endFlags.Length - 1)
                            {
                                // Reports the bytes from checkStartIndex through the end of the
                                // flag. With flag {0x0D,0x0A} found at offsets 3 and 4, dataCount
                                // is 3 + 1 + 1 = 5.
                                dataCount = i + j + 1;
                                return true;
                            }
                        }
                    }
                }
                Thread.Sleep(10);
            }
            // On timeout dataCount is not reset, so it still holds the last buffer count observed.
            return false;
        }

        /// <summary>
        /// 不明通讯类型的时候，等待至超时，只要有数据就获取为成功
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns></returns>
        private bool CheckUnknown(int timeout, out int dataCount)
        {
            // Unlike the other checks, this one does not stop early when data arrives. It returns
            // only after the full window or after Dispose.
            DateTime startTime = DateTime.UtcNow;
            DateTime endTime = startTime.AddMilliseconds(timeout <= 0 ? 10000 : timeout);
            dataCount = ReceiveBuffer.Count;
            while (!IsTimeout(startTime, endTime))
            {
                dataCount = ReceiveBuffer.Count;
                if (IsTimeout(startTime, endTime))
                {
                    // Success means at least one byte arrived, and dataCount is the whole buffer
                    // size at that moment.
                    return dataCount != 0;
                }
                Thread.Sleep(10);
            }
            // Reached when the loop exits, for example through Dispose, so the result reflects the
            // final buffer size.
            dataCount = ReceiveBuffer.Count;
            return dataCount != 0;
        }

        /// <summary>
        /// 核查通讯类型ResponseType.FlagAndKnownLength，当有结束标记后，数据大于Length则协议错误，小于Length则接收有误
        /// </summary>
        /// <param name="endFlags">结束标记</param>
        /// <param name="length">首个结束标记后的数据长度</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns></returns>
        private bool CheckFlagAndKnownLength(byte[] endFlags, int length, int timeout, out int dataCount)
        {
            dataCount = 0;
            // Collects the second stage's count, which stays 0 if the first stage fails.
            int dataLength1 = 0;
            //重数据缓冲区首位开始核查结束标记 timeout起始时间
            bool success = CheckEndFlag(0, endFlags, timeout, out dataCount);
            // dataCount now marks the end of the first flag, and the length check counts only the
            // bytes after it.
            if (success)//首个检查结束标记成功，结束标记以及之前的数据长度 dataCount
            {
                //重数据缓冲区，结束标记后 核查长度 ，timeout起始时间
                success = CheckLength(dataCount, length, timeout, out dataLength1);
            }
            // With the flag ending at 5 and Length 2, CheckLength(5, 2, …) reports 2, giving a
            // total of 7.
            dataCount += dataLength1;//加上第二次检查的数据长度
            return success;
        }

        /// <summary>
        /// 核查通讯类型ResponseType.FlagAndUnknownLength
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns></returns>
        private bool CheckFlagAndUnknownLength(int timeout, out int dataCount)
        {
            dataCount = 0;
            int dataLength1 = 0;
            // Stage one finds EndFlags from the buffer start. The bytes up to and including the
            // flag are then passed to ComputeLengthFromData.
            bool success = CheckEndFlag(0, EndFlags, timeout, out dataCount);
            if (success)//结束标记以及之前的数据长度 dataCount
            {
                byte[] data = new byte[dataCount];
                ReceiveBuffer.CopyTo(0, data, 0, dataCount);
                int length = ComputeLengthFromData(data);
                // A computed length of zero or less skips stage two. The result is then stage
                // one's success, with dataCount ending at the flag.
                if (length > 0)
                {
                    //检查余下将要通讯的数据长度
                    success = CheckLength(dataCount, length, timeout, out dataLength1);
                }
            }
            // The total is the header through the flag plus the computed body length.
            dataCount += dataLength1;
            return success;
        }

        /// <summary>
        /// 核查通讯类型ResponseType.LengthAndUnknownLength
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns></returns>
        private bool CheckLengthAndUnknownLength(int timeout, out int dataCount)
        {
            int dataLength1 = 0;
            // Stage one waits for a fixed header of Length bytes. dataCount comes back as exactly
            // Length on success.
            bool success = CheckLength(0, Length, timeout, out dataCount);
            if (success)
            {
                byte[] data = new byte[dataCount];
                ReceiveBuffer.CopyTo(0, data, 0, dataCount);
                // The header bytes alone are given to ComputeLengthFromData, which must return the
                // length of the remaining body.
                int length = ComputeLengthFromData(data);
                if (length > 0)
                {
                    //检查余下将要通讯的数据长度
                    success = CheckLength(dataCount, length, timeout, out dataLength1);
                }
            }
            // For example, a 4-byte header whose computed body length is 10 gives a total of 14.
            dataCount += dataLength1;
            return success;
        }

        /// <summary>
        /// 核查通讯类型ResponseType.LengthAndUnknownFlag
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns></returns>
        private bool CheckLengthAndUnknownFlag(int timeout, out int dataCount)
        {
            dataCount = 0;
            int dataLength1 = 0;
            //检查前一个数据长度
            bool success = CheckLength(0, Length, timeout, out dataCount);
            if (success)
            {
                byte[] data = new byte[dataCount];
                ReceiveBuffer.CopyTo(0, data, 0, dataCount);

                // The callback derives the closing flag from the fixed-length header. The search
                // for that flag starts right after the header.
                byte[] newEndFlags = ComputeFlagsFromData(data);
                // A null or empty flag skips stage two, so only the header counts as the reply.
                if (newEndFlags != null && newEndFlags.Length != 0)
                {
                    //检查余下将要通讯的数据长度
                    success = CheckEndFlag(dataCount, newEndFlags, timeout, out dataLength1);
                }
            }
            dataCount += dataLength1;
            return success;
        }

        /// <summary>
        /// 核查通讯类型：ResponseType.FlagAndUnknownFlag
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <param name="dataCount">该数据块数据的长度</param>
        /// <returns></returns>
        private bool CheckFlagAndUnknownFlag(int timeout, out int dataCount)
        {
            dataCount = 0;
            int dataLength1 = 0;
            // Like the length variant, except that stage two searches for a flag computed from the
            // data up to and including the first flag.
            bool success = CheckEndFlag(0, EndFlags, timeout, out dataCount);
            if (success)//结束标记以及之前的数据长度 dataCount
            {
                byte[] data = new byte[dataCount];
                ReceiveBuffer.CopyTo(0, data, 0, dataCount);
                // A second flag found at offset k after the first flag's end adds k + flag length
                // to dataCount.
                byte[] endFlags = ComputeFlagsFromData(data);
                if (endFlags != null && endFlags.Length != 0)
                {
                    //检查余下将要通讯的数据长度
                    success = CheckEndFlag(dataCount, endFlags, timeout, out dataLength1);
                }
            }
            dataCount += dataLength1;
            return success;
        }

        private bool IsTimeout(DateTime startTime, DateTime endTime)
        {
            bool isTimeOut = false;
            DateTime nowTime = DateTime.UtcNow;
            // A clock that moves before startTime, or a call to Dispose, counts as a timeout.
            // Dispose therefore ends every polling loop within about 10 ms.
            if (nowTime < startTime || nowTime > endTime || isDispose)
            {
                isTimeOut = true;
            }
            return isTimeOut;
        }

        /// <summary>
        /// Only read by IsTimeout. Once set it is never cleared, so every later check ends as soon
        /// as it begins its polling loop.
        /// </summary>
        private bool isDispose;
        public void Dispose()
        {
            isDispose = true;
        }
    }
    /// <summary>
    /// 串口类型的通讯方式
    /// </summary>
    [DisplayName("串口(RS232/485/422)")]
    [Description("串口通信,支持RS232,RS485,RS422")]
    public class SerialComm : BaseComm
    {

        /// <summary>
        /// 通讯端口
        /// </summary>
        public SerialPort ComPort { get; }

        /// <summary>
        /// Holds the most recently started connect thread. CommConnect replaces it on each attempt
        /// that is not throttled.
        /// </summary>
        private Thread connectingThread;
        /// <summary>
        /// 端口连接锁
        /// </summary>

        private AutoResetEvent ConnectLock { get; set; } = new AutoResetEvent(false);


        /// <summary>
        /// 实例化对象
        /// </summary>
        /// <param name="PortName">端口名称</param>
        public SerialComm(string PortName) : this(new SerialPort(PortName, 9600, Parity.None, 8, StopBits.One))
        {
            // If the connect thread started by the chained constructor is still running, this call
            // only returns early, with a log line at most once a minute.
            CommConnect();
        }


        /// <summary>
        /// 创建基于串口的通讯方式
        /// </summary>
        /// <param name="SerialPort">传入一个配置好的串口对象</param>
        public SerialComm(SerialPort SerialPort)
        {
            // A summary label used in log lines. OnCommInfoChanged later rebuilds it with the
            // timeout and interval appended.
            CommInfo = $"{SerialPort.PortName},{SerialPort.BaudRate},{SerialPort.Parity},{SerialPort.DataBits},{SerialPort.StopBits}";
            ComPort = SerialPort;
            ComPort.RtsEnable = true;
            ComPort.DtrEnable = true;
            // Copies RespondTimeOut as it stands at construction. Changing RespondTimeOut later
            // does not update the port's ReadTimeout here.
            ComPort.ReadTimeout = this.RespondTimeOut;
            // Opening happens on a background thread, so the port may not be open yet when the
            // constructor returns.
            CommConnect();
        }

        internal override void OnCommInfoChanged()
        {
            CommInfo = $"{ComPort.PortName},{ComPort.BaudRate},{ComPort.Parity},{ComPort.DataBits},{ComPort.StopBits}({RespondTimeOut},{MinInterval})";
        }

        /// <summary>
        /// 创建基于串口的通讯方式
        /// </summary>
        /// <param name="serialPort">传入一个配置好的串口对象</param>
        /// <param name="ef">通讯结束标记</param>
        [Obsolete("已经被 SerialComm(SerialPort serialPort, ResponseInfo responseInfo) 取代")]
        public SerialComm(SerialPort serialPort, CommEndFlag ef) : this(serialPort)
        {
            // Replaces any end-flag list with this single flag.
            EFs = new List<CommEndFlag> { ef };
        }
        /// <summary>
        ///  创建基于串口的通讯方式
        /// </summary>
        /// <param name="serialPort">指定串口</param>
        /// <param name="responseInfo">指定数据响应事件</param>
        public SerialComm(SerialPort serialPort, ResponseInfo responseInfo) : this(serialPort)
        {
            ResponseInfos = new List<ResponseInfo> { responseInfo };
        }
        /// <summary>
        /// 创建基于串口的通讯方式
        /// </summary>
        /// <param name="serialPort">指定串口</param>
        /// <param name="responseInfos">指定数据响应事件</param>
        public SerialComm(SerialPort serialPort, IEnumerable<ResponseInfo> responseInfos) : this(serialPort)
        {
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not affect this object.
            ResponseInfos = responseInfos.Select(t => t).ToList();
        }

        /// <summary>
        ///  串口收到新数据时，进行数据处理以及解析
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void Com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int ArrivedDataCount = 0;
                SerialPort sp = (SerialPort)sender;
                // Reads only what is buffered when the event fires. Bytes that arrive later raise
                // the event again.
                ArrivedDataCount = sp.BytesToRead;

                if (ArrivedDataCount > 0)
                {
                    byte[] data = new byte[ArrivedDataCount];
                    OnBeginDataReceive();
                    // Read can return fewer bytes than requested, so the array is trimmed to
                    // readCount before it is appended.
                    int readCount = sp.Read(data, 0, ArrivedDataCount);
                    Array.Resize(ref data, readCount);
                    // Appending here is what the ResponseInfo checks poll for.
                    ReceiveBuffer.AddRange(data);
                    LastDataReceivedTime = DateTime.UtcNow;
                    OnDataReceived(new DataArrived() { ArrivedDataCount = readCount });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are printed and not rethrown, so a read failure drops that chunk
                // without raising an error to the caller.
                ScadaExtersion.Print(ex);
            }
        }

        internal override void InitErrorDic()
        {
            // Fills the code-to-message table used for describing failures.
            _ErrorDic.Add(13, "串口读取错误");
            _ErrorDic.Add(11, "串口关闭时错误");
            _ErrorDic.Add(243, "串口开启时错误");
            _ErrorDic.Add(240, "未定义错误");
            _ErrorDic.Add(242, "串口被占用");
            _ErrorDic.Add(241, "端口不存在");
            _ErrorDic.Add(12, "串口写入错误");
        }

        /// <summary>
        ///  释放非托管资源
        /// </summary>
        public override void Dispose()
        {
            // Makes Dispose idempotent: a second call returns without touching the port.
            if (this.IsDisposed)
            {
                return;
            }

            ReleasePort();
            base.Dispose();
        }

        private void ReleasePort()
        {


            try
            {
                if (this.ComPort != null)
                {
                    // Detaching first stops further appends to the receive buffer while the port
                    // closes.
                    this.ComPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(this.Com_DataReceived);
                }
                if (this.ComPort != null && this.ComPort.IsOpen)
                {
                    if (this.ComPort.IsOpen)
                    {
                        // Reverses the GC.SuppressFinalize the connect thread applied to this
                        // stream when it opened the port.
                        System.GC.ReRegisterForFinalize(this.ComPort.BaseStream);
                    }
                    this.ComPort.Close();
                    // The state changes only when the port was open. Any exception in this method
                    // is swallowed.
                    this.ConnectState = ConnectStates.UnConnect;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  通过串口 发送字节数据
        /// </summary>
        /// <param name="bytes">字节数据</param>
        /// <returns></returns>
        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            // Cleared at the start of every send, including one that then fails.
            SocketWait.Reset();
            _commFailCode = 0;
            if (IsDisposed)
                return false;
            // Locking on the port serialises concurrent sends on this channel.
            lock (ComPort)
            {
                try
                {
                    if (ConnectState != ConnectStates.Connected)
                    {
                        // Starts a background connect attempt at most. The 50 ms sleep gives it a
                        // short chance to open, otherwise IsOpen is false and the send fails.
                        CommConnect();
                        Thread.Sleep(50);
                    }

                    if (ComPort.IsOpen)
                    {
                        //丢弃串口中的数据 ---清除串口接收数据缓冲区，避免旧数据影响新数据
                        this.ComPort.DiscardInBuffer();
                        // Clearing the receive buffer before writing means the reply check can
                        // begin at index 0, without leftovers from an earlier exchange.
                        ReceiveBuffer.Clear();
                        // Enumerates bytes twice, for the count and for the array.
                        int writeCount = bytes.Count();
                        ComPort.Write(bytes.ToArray(), 0, writeCount);
                        SendCount += writeCount;
                        SendPackagesCount++;
                        return true;
                    }
                }
                catch (TimeoutException ex)
                {
                    ScadaExtersion.Print(ex);
                    _commFailCode = CommErrors.ComWriteError;
                }
                catch (UnauthorizedAccessException ex)
                {
                    ScadaExtersion.Print(ex);
                    _commFailCode = CommErrors.ComIsUsed;
                }
                catch (InvalidOperationException ex)
                {
                    ScadaExtersion.Print(ex);
                    _commFailCode = CommErrors.ComIsOpen;
                }
                catch (System.IO.IOException ex)
                {
                    ScadaExtersion.Print(ex);
                    _commFailCode = CommErrors.ComNotExists;
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                    _commFailCode = CommErrors.ComNoDefineFail;
                }
            }

            // Reached on a closed port or on any caught exception, so the next send tries to
            // reconnect.
            ConnectState = ConnectStates.UnConnect;
            return false;
        }

        /// <summary>
        /// 暂停工作
        /// </summary>
        public override void Pause()
        {
            // Setting IsPaused first makes a running connect loop stop retrying, because its
            // condition checks IsPaused.
            IsPaused = true;
            ReleasePort();
        }

        /// <summary>
        /// 恢复工作
        /// </summary>
        public override void Resume()
        {
            // Clears the pause before CommConnect, otherwise the new connect thread would exit
            // immediately.
            IsPaused = false;
            CommConnect();
        }

        /// <summary>
        /// 通常是否正常.通常是所用端口存在.可用.
        /// </summary>
        /// <returns></returns>
        public override bool RouteOK()
        {
            var ports = SerialPort.GetPortNames();

            // A null port list, an empty port list or a missing name all give false.
            return ports?.Length > 0 && ports.Any(t => t == ComPort?.PortName);
        }

        #region 带节流阀的通讯方法

        /// <summary>
        /// True while a connect thread runs. Guarded by lock(this) so that only one attempt runs at
        /// a time.
        /// </summary>
        private bool IsTryConnecting
        {
            get;
            set;
        }
        private void CommConnect()
        {
            lock (this)
            {
                if (IsTryConnecting)
                {

                    // Repeated calls during an attempt are throttled to at most one log line per
                    // minute.
                    if ((DateTime.UtcNow - LastPrintConnectLogTime).TotalMinutes >= 1)
                    {
                        ScadaExtersion.PrintDebugLine($"{CommInfo} connection is trying");
                        LastPrintConnectLogTime = DateTime.UtcNow;
                    }
                    return;
                }
                // Setting the flag inside the lock closes the window in which two callers could
                // both start a thread.
                IsTryConnecting = true;
            }

            // Attempts repeat until the port opens, the object is disposed or work is paused. Each
            // exit path clears IsTryConnecting.
            connectingThread = new Thread(() =>
            {
                //主循环，端口开启正常才会正常结束
                State = RouteOK() ? CommWayState.Start : CommWayState.Stop;
                // State is computed once per attempt thread, from whether the port name currently
                // exists.
                while (!IsDisposed && !ComPort.IsOpen && !IsPaused)
                {
                    try
                    {
                        if (!ComPort.IsOpen)
                        {
                            // Closing and unhooking before each Open keeps exactly one
                            // DataReceived handler attached across retries.
                            ComPort.Close();
                            ComPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(this.Com_DataReceived);
                            ComPort.Open();
                            // Drops any bytes left in the port from before the connection.
                            this.ComPort.DiscardInBuffer();
                            this.ComPort.DiscardOutBuffer();
                            System.GC.SuppressFinalize(this.ComPort.BaseStream);
                            ComPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.Com_DataReceived);
                            ScadaExtersion.PrintDebugLine($"{CommInfo} connect success");
                            OnConnected();
                            // Connected is set after OnConnected has run.
                            this.ConnectState = ConnectStates.Connected;
                            IsTryConnecting = false;
                            return;
                        }
                        else
                        {
                            //如果已经连接，则进入等待状态
                            if (ConnectLock.WaitOne(3000))
                            {
                                IsTryConnecting = false;
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ConnectState = ConnectStates.UnConnect;
                        ScadaExtersion.PrintDebugLine($"{ComPort.PortName} 端口打开失败,错误消息是{ex?.Message}");
                    }

                    // In simulated mode a failed open still counts as connected, and retrying
                    // stops.
                    if (Simulated)
                    {
                        ConnectState = ConnectStates.Connected;
                        IsTryConnecting = false;
                        return;
                    }

                    // Waits 10 × 300 ms, about 3 s, before retrying, checking for disposal every
                    // 300 ms.
                    var count = 0;
                    do
                    {
                        Thread.Sleep(300);
                        count++;
                    } while (!IsDisposed && count < 10);
                }
                // Reached when the loop condition fails, for example on pause or dispose, or when
                // the port is already open.
                IsTryConnecting = false;
            });
            // A background thread does not keep the process alive while it retries.
            connectingThread.IsBackground = true;
            connectingThread.Start();
        }
        #endregion
    }
}
