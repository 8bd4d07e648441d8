/*
 * A TCP client that calls a method on another node by writing one JSON request line and reading
 * one JSON reply line. The route check, every call and disposal run under one lock, so requests
 * and replies on the shared stream never interleave. Connect reuses a live client or opens a new
 * one within RespondTimeOut. Any failure closes the socket and marks the channel UnConnect, and
 * the next call reconnects. RpcCall returns default(T) when the channel is disposed, cannot
 * connect, the peer reports an error, or anything throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SCADA.Comm
{
    /// <summary>
    /// 远程调用通道: 每次调用发一行 JSON {"method":名称,"params":[参数]},
    /// 对方回一行 {"result":结果,"error":错误}。
    /// </summary>
    [DisplayName("远程调用(TCP)")]
    [Description("本机作为TCP客户端,以JSON行调用另一SCADA节点上的方法")]
    public class TcpRpcComm : BaseRpcComm
    {
        TcpClient client;
        StreamReader reader;
        /// <summary>
        /// Guards client and reader; a second caller waits until the first has read its whole reply
        /// line.
        /// </summary>
        readonly object callLock = new object();

        public TcpRpcComm(string ipAddress, int port)
        {
            IPAddress = ipAddress;
            Port = port;
            CommInfo = $"Rpc:{ipAddress}:{port}";
        }

        public override bool RouteOK()
        {
            lock (callLock)
                return Connect();
        }

        bool Connect()
        {
            // Reuses the socket while TcpClient still reports it connected; a dropped peer only
            // shows up when a later read or write fails.
            if (client?.Connected == true) return true;
            Close();
            try
            {
                client = new TcpClient();
                // Wait returns false on timeout; throwing sends that case into the catch below,
                // the same as a refused connection.
                if (!client.ConnectAsync(IPAddress, Port).Wait(RespondTimeOut)) throw new TimeoutException();
                // The reader is made once per connection and kept, because StreamReader buffers
                // ahead and a new one would lose bytes already read.
                reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                ConnectState = ConnectStates.Connected;
                return true;
            }
            catch (Exception)
            {
                Close();
                ConnectState = ConnectStates.UnConnect;
                return false;
            }
        }

        void Close()
        {
            client?.Close();
            client = null;
        }

        public override T RpcCall<T>(string methodName, object[] paras = null, int timeout = 3000)
        {
            lock (callLock)
            {
                if (IsDisposed || !Connect()) return default(T);
                try
                {
                    // With methodName "Add" and paras {1, 2} this sends
                    // {"method":"Add","params":[1,2]} and a newline; @params is needed because
                    // params is a keyword, and the JSON name is still "params".
                    var request = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { method = methodName, @params = paras }) + "\n");
                    // ReceiveTimeout bounds the blocking ReadLine below; when it expires an
                    // IOException is thrown and handled by the catch.
                    client.ReceiveTimeout = timeout;
                    client.GetStream().Write(request, 0, request.Length);
                    SendCount += request.Length;
                    var line = reader.ReadLine();
                    if (line == null) throw new IOException("连接已关闭");
                    // Counts characters of the reply line without its newline, while SendCount
                    // counts encoded bytes.
                    ReceiveCount += line.Length;
                    var response = JObject.Parse(line);
                    var error = response["error"];
                    // A missing "error" or an explicit JSON null both mean success.
                    if (error != null && error.Type != JTokenType.Null)
                    {
                        ScadaExtersion.PrintDebugLine($"{CommInfo} {methodName}: {error}");
                        return default(T);
                    }
                    // If the reply has no "result", indexing returns null and the call throws,
                    // which the catch turns into a closed connection and default(T).
                    return response["result"].ToObject<T>();
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                    // Dropping the socket after any failure keeps a half-read reply from being
                    // taken as the answer to the next call.
                    Close();
                    ConnectState = ConnectStates.UnConnect;
                    return default(T);
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Taking the lock waits for any call in progress to finish before the socket is
            // closed.
            lock (callLock)
                Close();
        }
    }
}
