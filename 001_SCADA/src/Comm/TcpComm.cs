/*
 * TCP client channel in which this machine connects out to a device acting as server. Every
 * constructor passes address, port and ProtocolType.Tcp to BaseSocketComm, and some also set the
 * response rules used to judge complete replies. GetNewSocket makes one blocking connection
 * attempt over IPv4. It returns a connected socket, or null after disposing the socket if the
 * attempt fails.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Linq;
using System;

namespace SCADA.Comm
{
    /// <summary>
    /// Tcp用途的通讯方式
    /// </summary>
    [DisplayName("TCP客户端")]
    [Description("本机作为TCP客户端,设备作为TCP服务端")]
    public class TcpComm : BaseSocketComm
    {
        /// <summary> 
        /// 初始化TCP客户端连接
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="port">端口</param>
        public TcpComm(string ipAddress, int port) : base(ipAddress, port, ProtocolType.Tcp)
        {
        }

        /// <summary>
        /// 初始化TCP客户端连接
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="port">端口</param>
        /// <param name="ef">通讯结束标记</param>
        [Obsolete("CommEndFlag 已被Response 取代")]
        public TcpComm(string ipAddress, int port, CommEndFlag ef) : base(ipAddress, port, ProtocolType.Tcp)
        {
            // Stores the single end flag as a one-item list.
            EFs = new List<CommEndFlag> { ef };
        }

        /// <summary>
        /// 初始化TCP客户端连接
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="port">端口</param>
        /// <param name="responseInfo">数据响应</param>
        public TcpComm(string ipAddress, int port, ResponseInfo responseInfo) : base(ipAddress, port, ProtocolType.Tcp)
        {
            // Wraps the single response rule in a one-item list.
            ResponseInfos = new List<ResponseInfo> { responseInfo };
        }
        /// <summary>
        /// 初始化TCP客户端连接
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="port">端口</param>
        /// <param name="responseInfos">数据响应</param>
        public TcpComm(string ipAddress, int port, IEnumerable<ResponseInfo> responseInfos) : base(ipAddress, port, ProtocolType.Tcp)
        {
            // Copies the rules into a new list, so the caller's collection can change later
            // without affecting this channel.
            ResponseInfos = responseInfos.Select(t => t).ToList();
        }


        /// <summary>
        /// 创建一个新的TCP客户端Socket
        /// </summary>
        /// <returns></returns>
        protected override Socket GetNewSocket()
        {
            // IPv4 only. ReceiveTimeout takes RespondTimeOut as it is when this socket is created.
            Socket newSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = this.RespondTimeOut };
            try
            {
                // Blocking connect, so the calling thread waits until the attempt succeeds or
                // fails.
                newSocket.Connect(IPAddress, Port);
                if (newSocket.Connected)
                {
                    return newSocket;
                }
            }
            catch (Exception) { }
            // Reached on an exception or when Connect returns unconnected. The socket is disposed
            // so a failed attempt leaves no open handle.
            newSocket.Dispose();
            return null;
        }
    }


}
