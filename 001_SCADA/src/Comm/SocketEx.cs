/*
 * Extension helpers for sockets and local ports. SafeClose drains pending bytes, logging them as
 * hex, then shuts down both directions and closes, with each step's exceptions swallowed.
 * IsConnected adds a 1 ms poll to the Connected flag to detect a peer that has closed. KeepAlive
 * sets the keep-alive timing through IOControl. PortIsUsed and UdpPortIsUsed check the system's
 * active TCP and UDP listeners for a port number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SCADA.Comm
{
    /// <summary>
    /// Socket的扩展方法
    /// </summary>
    public static class SocketEx
    {
        /// <summary>
        /// 安全关闭一个SOCKET
        /// </summary>
        /// <param name="socket"></param>
        public static void SafeClose(this Socket socket)
        {
            if (socket == null)
            {
                return;
            }

            try
            {
                // Loops because more bytes can arrive while earlier ones are read. Any receive
                // error ends draining and moves on to shutdown.
                while (socket?.Available > 0)
                {
                    //清除缓存、防止接收线程更繁忙
                    var buffer2 = new byte[socket.Available];
                    //socket.Close前，socket仍有数据，socket.Close后，socket就会释放；
                    socket.Receive(buffer2);
                    ScadaExtersion.PrintDebugLine("丢弃socket关闭前的缓存: " + buffer2.ByteToHexStr());
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Shutdown and Close each have their own try, so a failed shutdown still lets the
                // socket close.
                socket?.Shutdown(SocketShutdown.Both);
            }
            catch
            {
                //ignored
            }
            try
            {
                socket?.Close();
            }
            catch
            {
                //ignored
            }
            socket = null;
        }

        /// <summary>
        /// 测试SOCKET是否是连接状态
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        public static bool IsConnected(this Socket socket)
        {
            try
            {
                // A null socket throws here and falls to the catch, which returns false.
                if (!socket.Connected)
                {
                    return false;
                }
                // Poll waits 1000 µs (1 ms). The socket being readable with nothing available is
                // how a closed peer shows up, so that case counts as disconnected.
                var pollTest = socket?.Poll(1000, SelectMode.SelectRead) == true && socket?.Available == 0;
                return !pollTest && socket.Connected;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// 设定SOCKET的KeepAlive属性
        /// </summary>
        /// <param name="socket"></param>
        public static void KeepAlive(this Socket socket, int onOff, int keepAliveTime, int keepAliveInterval)
        {
            if (socket == null) return;
            //设定是否开启KeepAlive
            var lst = new List<byte>();
            // Builds the 12-byte keep-alive value in the order the KeepAliveValues control code
            // reads it: on/off flag, idle time, then probe interval, each as a 4-byte int in
            // machine byte order.
            lst.AddRange(BitConverter.GetBytes(onOff));
            //设定KeepAliveTime
            lst.AddRange(BitConverter.GetBytes(keepAliveTime));
            //设定 KeepAliveInterval
            lst.AddRange(BitConverter.GetBytes(keepAliveInterval));
            socket.IOControl(IOControlCode.KeepAliveValues, lst.ToArray(), null);
            // With DontLinger set, Close returns without waiting for unsent data to drain.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, true);
        }

        /// <summary>
        /// 检测本机TCP端口是否被使用
        /// </summary>
        /// <param name="port">端口号</param>
        public static bool PortIsUsed(int port)
        {
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            var ipEndPoints = ipGlobalProperties.GetActiveTcpListeners().Select(t => t).ToList();
            // Matches the port on any local address, so a listener bound to any interface counts
            // as in use.
            var result = ipEndPoints.Any(t => t.Port == port);
            return result;
        }

        /// <summary>
        /// 检测本机UDP端口是否被使用
        /// </summary>
        /// <param name="port">端口号</param>
        public static bool UdpPortIsUsed(int port)
        {
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            var iPEndPoints = ipGlobalProperties.GetActiveUdpListeners().Select(t => t).ToList();
            // Only UDP listeners are checked, so a TCP listener on the same number does not count.
            return iPEndPoints.Any(t => t.Port == port);

        }
    }

}
