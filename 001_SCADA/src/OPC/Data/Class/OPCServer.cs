/*
 * Wraps one OPC DA server object reached over COM. Connect activates it and caches it as
 * IOPCServer. GetStatus and AddGroup use that cached reference and return false or null until
 * Connect has succeeded. DisConnect releases the reference, after which Connect can activate a new
 * one. Status and group data cross the COM boundary through unmanaged memory, which the methods
 * copy out and free themselves.
 */
using OPC.Data.Interface;
using OPC.Data.Struct;
using SCADA.OpcDa;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace OPC.Data.Class
{
    /// <summary>
    /// OPC DA 服务器：按 ProgId 或 CLSID 在 ServerHost 上激活 COM 服务器，经 IOPCServer 管理分组
    /// </summary>
    public class OPCServer
    {
        private readonly OpcDaConfig _config;
        private IOPCServer _server;

        public OPCServer(OpcDaConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// 连接服务器，得不到 COM 服务器时返回 false
        /// </summary>
        public bool Connect()
        {
            // A second call after success reuses the cached object rather than activating another.
            if (_server != null)
                return true;
            // COM 激活只在 Windows 上可用（Mono 在别处遇到它会中止进程）
            if (_config == null || Environment.OSVersion.Platform != PlatformID.Win32NT)
                return false;
            try
            {
                // A null host runs the activation on the local machine, and a name sends it to
                // that remote host.
                string host = String.IsNullOrEmpty(_config.ServerHost) ? null : _config.ServerHost;
                // ProgramId takes precedence; the CLSID is used only when ProgramId is null or
                // empty.
                Type type = !String.IsNullOrEmpty(_config.ProgramId)
                    ? Type.GetTypeFromProgID(_config.ProgramId, host)
                    : Type.GetTypeFromCLSID(_config.CLSID, host);
                if (type == null)
                    return false;
                // Creating the instance and casting it both happen inside the try, so an
                // activation failure or an object without IOPCServer ends in the catch with a
                // false result.
                _server = (IOPCServer)Activator.CreateInstance(type);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                _server = null;
                return false;
            }
        }

        /// <summary>
        /// 断开服务器，释放 COM 对象
        /// </summary>
        public void DisConnect()
        {
            if (_server == null)
                return;
            try
            {
                // The finally clears the field even if the release throws, so the next Connect
                // activates afresh.
                Marshal.ReleaseComObject(_server);
            }
            finally
            {
                _server = null;
            }
        }

        /// <summary>
        /// 读取服务器状态，未连接时返回 false
        /// </summary>
        public bool GetStatus(out OPCServerStatus status)
        {
            status = default(OPCServerStatus);
            if (_server == null)
                return false;
            _server.GetStatus(out IntPtr pStatus);
            if (pStatus == IntPtr.Zero)
                return false;
            try
            {
                // The copy is taken first. DestroyStructure then frees the vendor-info string the
                // server allocated inside the block, and the finally frees the block itself.
                status = (OPCServerStatus)Marshal.PtrToStructure(pStatus, typeof(OPCServerStatus));
                Marshal.DestroyStructure(pStatus, typeof(OPCServerStatus));
            }
            finally
            {
                Marshal.FreeCoTaskMem(pStatus);
            }
            return true;
        }

        /// <summary>
        /// 添加分组，未连接时返回 null
        /// </summary>
        /// <param name="name">组名</param>
        /// <param name="clientId">组的客户端句柄</param>
        /// <param name="updateRate">请求的更新速率(ms)</param>
        /// <param name="deadband">死区百分比</param>
        /// <param name="active">是否激活</param>
        public OPCGroup AddGroup(string name, int clientId, int updateRate, float deadband, bool active)
        {
            if (_server == null)
                return null;
            Guid iid = typeof(IOPCItemMgt).GUID;
            // The deadband is passed by pointer, so it is pinned for the call and freed in the
            // finally whatever AddGroup does.
            GCHandle pDeadband = GCHandle.Alloc(deadband, GCHandleType.Pinned);
            try
            {
                // No time-bias pointer and locale 0 are sent. Asking for IOPCItemMgt's IID makes
                // itemMgt that interface. A failing HRESULT reaches the caller as an exception.
                int hresult = _server.AddGroup(name, active, updateRate, clientId, IntPtr.Zero, pDeadband.AddrOfPinnedObject(), 0,
                    out int serverId, out int revisedUpdateRate, ref iid, out object itemMgt);
                if (HRESULTS.Failed(hresult))
                    Marshal.ThrowExceptionForHR(hresult);
                return new OPCGroup(this, clientId, serverId, name, revisedUpdateRate, deadband, active, itemMgt);
            }
            finally
            {
                pDeadband.Free();
            }
        }
    }
}
