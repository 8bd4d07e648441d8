/*
 * Holds the state of one client socket connection: its ID, remote address and port, socket, an
 * 8192-byte scratch array for socket reads, a thread-safe receive buffer, and an IsUsed flag that
 * a service sets while it uses the session. SendBytes is the only member here that touches the
 * socket. The other IComm members return fixed values (null, 0, an empty string or a default) or
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
namespace SCADA.Comm
{
    /// <summary>
    /// 会话对象
    /// </summary>
    public class Session : IComm, IDisposable
    {
        /// <summary>
        /// 唯一ID码
        /// </summary>
        public string SessionID { get; set; }
        /// <summary>
        /// 客户端的IP地址
        /// </summary>
        public string IpAddress { get; set; }
        /// <summary>
        /// 客户端的端口
        /// </summary>

        public int Port { get; set; }
        /// <summary>
        /// 会话对象的创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 会话对象的通讯套接字
        /// </summary>
        public Socket Socket { get; set; }
        /// <summary>
        /// Socket接收数据的缓存
        /// </summary>
        public byte[] SocketBuff { get; set; } = new byte[8192];
        /// <summary>
        /// 会话对象是否正在被使用，
        /// 一个会话对象要被一个服务用来通讯时，需要将该标记置为true
        /// </summary>
        public bool IsUsed { get; set; }

        /// <summary>
        /// 接收数据的缓冲区
        /// </summary>
        public ConcurrentList<byte> ReceiveBuffer = new ConcurrentList<byte>();

        #region 未实现
        /// <summary>
        ///     成功建立连接
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        ///  收到数据
        /// </summary>
        public event EventHandler<DataReceivedEventArg> DataReceived;

        /// <summary>
        /// 连接状态发送变化
        /// </summary>
        public event EventHandler<ConnectStateChangedEventArgs> ConnectStateChanged;
        /// <summary>
        /// Plain auto-properties with no behaviour attached. Nothing here raises the declared
        /// events.
        /// </summary>
        public bool IsDisposed { get; set; }
        public int MinInterval { get; set; }
        public int RespondTimeOut { get; set; }
        /// <summary>
        /// Evaluates to 0 on every read.
        /// </summary>
        public int FailCode => default;
        public bool Simulated { get; set; }
        public List<CommEndFlag> EFs { get; set; }
        public List<ResponseInfo> ResponseInfos { get; set; }
        public string CommInfo { get; set; }
        public CommWayState State { get; set; }
        public ConnectStates ConnectState { get; set; }
        public byte? ReceiveByte()
        {
            return 0;
        }

        public int BytesToRead()
        {
            return default;
        }

        public string GetErrorDes()
        {
            return "";
        }

        public List<byte> ReadBytes(List<byte> bytesToSend, CommEndFlag EF)
        {
            return null;
        }

        public List<byte> ReadBytes(List<byte> bytesToSend, ResponseInfo responseInfo)
        {
            return null;
        }

        public List<byte> ReadBytes(List<byte> bytesToSend, List<CommEndFlag> efs)
        {
            return null;
        }

        public List<byte> ReadBytes(List<byte> bytesToSend, List<ResponseInfo> responseInfos)
        {
            return null;
        }

        public List<byte> ReadBytes(CommEndFlag EF)
        {
            return null;
        }

        public List<byte> ReadBytes(ResponseInfo responseInfo)
        {
            return null;
        }

        public List<byte> ReadBytes(List<CommEndFlag> efs)
        {
            return null;
        }

        public List<byte> ReadBytes(List<ResponseInfo> responseInfos)
        {
            return null;
        }

        public bool SendBytes(IEnumerable<byte> bytes)
        {
            try
            {
                // Sends the whole array in one call and counts it as success only when every byte
                // is accepted. A null Socket or any socket error lands in the catch and yields
                // false.
                return Socket.Send(bytes.ToArray()) == bytes.Count();
            }
            catch (Exception)
            {
            }
            return false;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Restart()
        {
        }

        public void OnBeginConnect()
        {
        }

        public void OnConnected()
        {
        }

        public void OnUnConnected()
        {
        }
        #endregion

        /// <summary>
        ///  接收数据并根据通讯协议返回结果
        /// </summary>
        /// <param name="responseInfos">数据接收响应</param>
        /// <returns></returns>
        public List<byte> ReceiveBytes(IEnumerable<ResponseInfo> responseInfos)
        {

            // Returns null for every input.
            return null;
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void Dispose()
        {
        }
    }

}
