/*
 * Holds at most one OPC UA session at a time and reports connection changes through
 * OpcStatusChange, optionally appending each change to a log file. ConnectServer closes any
 * existing session, chooses an endpoint, opens a new session and raises Connected. Disconnect
 * closes the session and raises Disconnected only if a connection was up. ReadNodes and the static
 * Browse helper work on the open session, so a successful ConnectServer must come first.
 */
using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SCADA.OpcUa
{
    /// <summary>
    /// OPC UA 客户端：在协议栈的会话上连接服务器、读取节点
    /// </summary>
    public class OpcUaClient
    {
        private Session m_session;
        private string m_logPathName;

        /// <summary>
        /// 应用配置（TransportQuotas.OperationTimeout 为操作超时,ms）
        /// </summary>
        public ApplicationConfiguration AppConfig { get; } = new ApplicationConfiguration();
        /// <summary>
        /// 会话断开后自行重连的间隔(秒)，0 表示不自行重连，由调用者重新 ConnectServer
        /// </summary>
        public int ReconnectPeriod { get; set; } = 10;
        /// <summary>
        /// 是否选用加密的端点
        /// </summary>
        public bool UseSecurity { get; set; }
        /// <summary>
        /// 登录身份，默认匿名
        /// </summary>
        public UserIdentity UserIdentity { get; set; } = new UserIdentity(new AnonymousIdentityToken());
        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool Connected { get; private set; }
        /// <summary>
        /// 当前会话（浏览节点用）
        /// </summary>
        public Session Session => m_session;

        /// <summary>
        /// 连接状态改变：Error 为真表示连接出错，Text 为 "Connected" / "Disconnected" 或错误信息
        /// </summary>
        public event EventHandler<OpcUaStatusEventArgs> OpcStatusChange;

        /// <summary>
        /// 设置日志文件，状态改变逐行写入
        /// </summary>
        /// <param name="filePath">日志文件</param>
        /// <param name="deleteExisting">是否删除已有文件</param>
        public void SetLogPathName(string filePath, bool deleteExisting)
        {
            // The path is only stored here, and UpdateStatus appends to it on every later status
            // change. A missing file is not an error when deleteExisting is set.
            m_logPathName = filePath;
            if (deleteExisting && File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 连接服务器（同步），失败时抛出异常
        /// </summary>
        /// <param name="serverUrl">端点地址，如 opc.tcp://127.0.0.1:4840</param>
        public void ConnectServer(string serverUrl)
        {
            // Closing first means a reconnect never leaves two sessions open. On a client that
            // never connected, no event is raised, because Connected is still false.
            Disconnect();
            try
            {
                // Endpoint discovery uses the configured operation timeout, so
                // AppConfig.TransportQuotas must be set before connecting. UseSecurity decides
                // whether a secured endpoint is chosen.
                var endpoint = CoreClientUtils.SelectEndpoint(serverUrl, UseSecurity, AppConfig.TransportQuotas.OperationTimeout);
                // 60000 is passed as the session timeout in milliseconds, together with the
                // session name and the chosen identity.
                m_session = Session.Create(AppConfig, endpoint, "SCADA OpcUaClient", 60000, UserIdentity);
                Connected = true;
                UpdateStatus(false, "Connected");
            }
            catch (Exception ex)
            {
                // The failure is raised as an error event and logged, then rethrown so the caller
                // still sees it. Connected stays false.
                UpdateStatus(true, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            m_session?.Close();
            m_session = null;
            if (Connected)
            {
                Connected = false;
                UpdateStatus(false, "Disconnected");
            }
        }

        /// <summary>
        /// 读取多个节点的值，顺序与 tags 相同
        /// </summary>
        /// <param name="tags">节点id，如 ns=2;s=Tag1</param>
        public List<DataValue> ReadNodes(string[] tags)
        {
            var nodesToRead = new ReadValueIdCollection();
            nodesToRead.AddRange(tags.Select(t => new ReadValueId { NodeId = new NodeId(t), AttributeId = Attributes.Value }));
            // MaxAge 0 asks the server for a fresh value rather than a cached one, and no
            // timestamps are returned.
            m_session.Read(null, 0, TimestampsToReturn.Neither, nodesToRead, out var results, out var diagnosticInfos);
            // Validation throws when the result count does not match the request. A node that
            // could not be read still yields a DataValue, and its StatusCode reports the failure.
            ClientBase.ValidateResponse(results, nodesToRead);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToRead);
            return results.ToList();
        }

        private void UpdateStatus(bool error, string text)
        {
            var e = new OpcUaStatusEventArgs { Error = error, Time = DateTime.Now, Text = text };
            if (m_logPathName != null)
            {
                // Errors are written with the "[异常] " prefix and their text, and other changes in
                // the event's ToString form. An IOException while writing is swallowed so logging
                // never stops the event.
                try { File.AppendAllText(m_logPathName, (error ? "[异常] " + text : e.ToString()) + Environment.NewLine); }
                catch (IOException) { }
            }
            OpcStatusChange?.Invoke(this, e);
        }
    }

    /// <summary>
    /// 浏览节点的辅助方法
    /// </summary>
    public static class FormUtils
    {
        /// <summary>
        /// 浏览多个节点，合并返回各自的引用；throwOnError 为假时出错返回已得到的部分
        /// </summary>
        public static ReferenceDescriptionCollection Browse(Session session, BrowseDescriptionCollection nodesToBrowse, bool throwOnError)
        {
            var references = new ReferenceDescriptionCollection();
            try
            {
                // Zero as the reference limit asks for no per-node cap.
                session.Browse(null, null, 0, nodesToBrowse, out var results, out var diagnosticInfos);
                ClientBase.ValidateResponse(results, nodesToBrowse);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToBrowse);
                foreach (var result in results)
                {
                    // The first bad result aborts the loop. With throwOnError false, the
                    // references already gathered are returned: for three nodes where the second
                    // fails, only the first node's references come back.
                    if (StatusCode.IsBad(result.StatusCode))
                        throw new ServiceResultException(result.StatusCode.Code, "Browse failed: " + result.StatusCode);
                    references.AddRange(result.References);
                }
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
            }
            return references;
        }
    }
}
