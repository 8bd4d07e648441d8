/*
 * Exposes an OPC UA server as a read-only virtual device polled in batches. The constructor builds
 * one client from an OpcUaComm's settings and starts a background thread that retries the
 * connection until it succeeds or the device is disposed; while that runs, the IsTryConnecting
 * flag keeps scans idle. OnBeforeScan registers the names and splits the listen registers into
 * groups of at most 512. Each scan reads every group in one call per group, converts each value by
 * its runtime type and copies it into ListenReg, and a failed scan restarts the connect thread.
 * Static helpers connect, test, browse and read node attributes outside any device instance.
 */
using Newtonsoft.Json;
using Opc.Ua;
using Opc.Ua.Client;
using SCADA;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Session = Opc.Ua.Client.Session;

namespace SCADA.OpcUa
{
    /// <summary>
    /// OpcUa
    /// </summary>
    [Attr.Company("OPC")]
    [Attr.DefaultCommWay(typeof(OpcUaComm), Port = 4840)]
    [DisplayName("OpcUA设备")]
    [Description("此协议支持OpcUA")]
    public class OpcUaDevice : VirtualDevice
    {
        #region 自定义属性区
        /// <summary>
        /// 配置
        /// </summary>
        private OpcUaConfig OpcUaConfig;
        private OpcUaClient _opcUaClient;
        private Dictionary<string, Type> _writeTagTypes;
        private ILookup<string, long> _readAddressMap;
        private Thread connectingThread;

        /// <summary>
        /// Set by Dispose; the connect loop ends at its next check of this flag.
        /// </summary>
        private bool IsDisposed { get; set; }

        private List<string> address { get; set; } = new List<string>();

        /// <summary>
        /// The connect thread waits on this between attempts. Dispose signals it, so a waiting
        /// thread wakes at once instead of after the full 10 s.
        /// </summary>
        private AutoResetEvent ConnectLock { get; set; } = new AutoResetEvent(false);

        #endregion

        #region 构造方法区


        /// <summary>
        /// Batches of listen registers keyed "1", "2" and so on, built by OnBeforeScan; each batch
        /// becomes one ReadNodes call in OnScan.
        /// </summary>
        private Dictionary<string, Dictionary<string, Drive.RegInfo>> ListeRegAreaGroup = new Dictionary<string, Dictionary<string, Drive.RegInfo>>();
        public OpcUaDevice(IComm comm, int address)
        {
            if (_opcUaClient == null)
            {
                _opcUaClient = new OpcUaClient() {ReconnectPeriod=0 };
                _opcUaClient.OpcStatusChange += _opcUaClient_OpcStatusChange; ;
                // If comm is not an OpcUaComm, the config stays null and no connection is started.
                OpcUaConfig = (comm as OpcUaComm)?.UaConfing;
                if (OpcUaConfig?.OutputLog ?? false)
                {
                    // LogPath is used as a prefix, so it needs a trailing separator; the temp-path
                    // default has one.
                    _opcUaClient.SetLogPathName(OpcUaConfig.LogPath + "opcua.log",true);
                }
            }
            if (OpcUaConfig != null)
            {
                BeginConnect();
            }
        }

        /// <summary>
        /// OpcUa设备
        /// </summary>
        /// <param name="comm">通信接口</param>
        /// <param name="address">默认值无效，capi中有通信的目标地址之列的参数，但没实际意义。</param>
        public OpcUaDevice(IComm comm, string address) : this(comm, 0)
        {
            // Only the config object is kept from comm, and the chained constructor has already
            // read it, so the comm itself is disposed here.
            if(comm != null)
            {
                comm.Dispose();
            }
        }

        private bool IsTryConnecting { get; set; }
        private void BeginConnect()
        {
            // The lock and the flag allow only one connect thread at a time; calls made while one
            // is running do nothing.
            lock (this)
            {
                if (IsTryConnecting == false)
                {
                    IsTryConnecting = true;
                    connectingThread = new Thread(() =>
                    {
                        // The loop ends on a successful connection or on dispose; a failed attempt
                        // falls through to the finally wait and tries again.
                        while (!IsDisposed)
                        {
                            try
                            {
                                // Settings are reapplied on every attempt, so a certificate file
                                // is reloaded each try. A login mode outside the three cases
                                // leaves the previous identity in place.
                                _opcUaClient.UseSecurity = OpcUaConfig.UseSecurity;
                                switch (OpcUaConfig.LoginMode)
                                {
                                    case LoginMode.Anonymous:
                                        _opcUaClient.UserIdentity = new UserIdentity(new AnonymousIdentityToken());
                                        break;
                                    case LoginMode.Certificate:
                                        var x509 =new X509Certificate2( OpcUaConfig.CertPath, OpcUaConfig.CertKey,X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                                        
                                        _opcUaClient.UserIdentity = new UserIdentity(x509);
                                        break;
                                    case LoginMode.User:
                                        _opcUaClient.UserIdentity = new UserIdentity(OpcUaConfig.UserName, OpcUaConfig.Password);
                                        break;
                                }
                                _opcUaClient.ConnectServer(OpcUaConfig.UAUrl);
                                if (_opcUaClient.Connected == false)
                                {
                                    Trace.WriteLine(OpcUaConfig.UAUrl + " 连接失败");
                                    // continue still runs the finally block, so failed attempts
                                    // are spaced up to 10 s apart.
                                    continue;
                                }
                                Trace.WriteLine(OpcUaConfig.UAUrl + " 连接成功");

                                // Clearing the flag lets OnScan start reading and lets a later
                                // failure start a new thread.
                                IsTryConnecting = false;
                                break;
                            }
                            catch (Exception ex)
                            {

                                Trace.WriteLine(DeviceID +" "+ ex?.Message);
                            }
                            finally
                            {
                                // This also runs after success, so the thread lingers up to 10 s
                                // unless Dispose signals ConnectLock.
                                ConnectLock.WaitOne(10000);
                            }
                        }
                    });
                    // A background thread does not keep the process alive.
                    connectingThread.IsBackground = true;
                    connectingThread.Start();
                }
            }
            
        }
        #endregion

        #region 方法区
        /// <summary>
        /// 扫描
        /// </summary>
        /// <returns></returns>
        protected override bool OnScan()
        {
            // While a connect thread is running, the scan reads nothing and reports false.
            if (!IsTryConnecting)
            {
                try
                {
                    foreach (var item in ListeRegAreaGroup)
                    {
                        var listRegInfo = item.Value.Keys.ToList();
                        // A null result means the server returned a different number of values;
                        // that batch is skipped without failing the scan.
                        Dictionary<string, RegInfo> ReadRegGroup = ReadNReg(listRegInfo);
                        if (ReadRegGroup != null)
                        {
                            foreach (var kv in listRegInfo)
                            {
                                if (ListenReg.ContainsKey(kv))
                                {
                                    // The view type is set before Copy. StringValue is copied
                                    // separately only for string registers, since other types
                                    // travel in the numeric fields that ReadNReg fills.
                                    ListenReg[kv].Comment.ViewType = ReadRegGroup[kv].Comment.ViewType;
                                    ListenReg[kv].Copy(ReadRegGroup[kv]);
                                    ListenReg[kv].State = ReadRegGroup[kv].State;
                                    if (ListenReg[kv].Comment?.ViewType == RegViewType.String)
                                    {
                                        ListenReg[kv].StringValue = ReadRegGroup[kv].StringValue;
                                    }

                                }
                            }
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    // Any read error is treated as a lost connection: a connect thread is started
                    // and the scan reports false.
                    BeginConnect();
                }
            }
            
            return false;
        }

        public override void BeginListen(string regNames, int pollTime = 500)
        {
            if(RegAnnotations.Count > 0)
            {
                // Annotated registers take priority; when any exist, the regNames argument is
                // ignored.
                BeginListen(RegAnnotations.Select(t => t.Key).ToList(), pollTime);
                return;
            }
            if (!String.IsNullOrEmpty(regNames))
            {
                // The outer '|' characters are trimmed and so is each name, so "|A | B|" gives A
                // and B.
                BeginListen(regNames.Trim('|').Split('|').Select(t => t.Trim()).ToList(), pollTime);
                return;
            }
            BeginListen(new List<string>(), pollTime);
        }

        public override bool OnBeforeScan(List<string> regNames)
        {
            address = regNames;
            foreach(var regName in regNames)
            {
                RegInfo reg = new RegInfo(this, regName, 0);
                reg.Comment.IsReadOnly = true;
                AddVarToListenReg(regName, reg);
            }
            // Batches are taken from ListenReg in its enumeration order, not from regNames. With
            // 1200 names, count is ceil(1200/512) = 3, giving 512, 512 and 176 registers under
            // keys 1, 2 and 3.
            int MaxRegSize = 512;
            int count = (int)Math.Ceiling(regNames.Count / (double)MaxRegSize);
            for (int i = 0; i < count; i++)
            {
                ListeRegAreaGroup.Add($"{i + 1}", ListenReg.Skip(i * MaxRegSize).Take(MaxRegSize).ToDictionary(t => t.Key, t => t.Value));
            }
            return true;
        }
        private void _opcUaClient_OpcStatusChange(object sender, OpcUaStatusEventArgs e)
        {
            // Only an error flag or the exact text "Disconnected" marks the device unconnected;
            // any other status marks it connected.
            if (e.Error || e.Text =="Disconnected")
            {
                ConnectState = ConnectStates.UnConnect;
                Trace.WriteLine(e.Text);
            }
            else
            {
                ConnectState = ConnectStates.Connected;
            }
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Single-register writes are not supported and throw.
            throw new NotImplementedException();
        }

        public override bool WriteMulReg(Dictionary<string, object[]> values, Encoding encoding = null)
        {
            return base.WriteMulReg(values, encoding);
        }

        private Dictionary<string, RegInfo> ReadNReg(List<string> regNames)
        {
            string[] strs = regNames.ToArray();
            // All names are read in one request. The result is used only when it has one entry per
            // name, so entries can be matched to names by index.
            var single1 = _opcUaClient.ReadNodes(strs);
            if (single1?.Count == strs.Length)
            {
                Dictionary<string, RegInfo> dictionaries = new Dictionary<string, RegInfo>();
                for (int i = 0; i < strs.Length; i++)
                {
                    RegInfo regInfo = new RegInfo(this, strs[i], 0);
                    var value = single1[i]?.Value;
                    var type = value?.GetType();
                    // A null value leaves the register Bad, with its default view type.
                    if (type != null)
                    {
                        // Arrays become JSON text; for example, an int array holding 1 and 2
                        // becomes "[1,2]".
                        if (type.IsArray)
                        {
                            regInfo.Comment.ViewType = RegViewType.String;
                            regInfo.StringValue = JsonConvert.SerializeObject(value);
                        }
                        else if (type == typeof(String))
                        {
                            regInfo.Comment.ViewType = RegViewType.String;
                            regInfo.StringValue = (string)value;
                        }
                        else if (type == typeof(double))
                        {
                            regInfo.Comment.ViewType = RegViewType.Double;
                            // The double's bit pattern is stored, not a converted number: 1.0 is
                            // kept as the Int64 0x3FF0000000000000.
                            regInfo.Int64 = BitConverter.ToInt64(BitConverter.GetBytes((double)value), 0);
                        }
                        else if (type == typeof(long))
                        {
                            regInfo.Comment.ViewType = RegViewType.Long;
                            regInfo.Int64 = (long)value;
                        }
                        else if (type == typeof(UInt64))
                        {
                            regInfo.Comment.ViewType = RegViewType.ULong;
                            // Unsigned 64-bit values keep their bits in the signed field, so
                            // UInt64.MaxValue is stored as -1 and marked with the ULong view type.
                            regInfo.Int64 = BitConverter.ToInt64(BitConverter.GetBytes((UInt64)value), 0);
                        }
                        else if (type == typeof(float))
                        {
                            regInfo.Comment.ViewType = RegViewType.Float;
                            // As with double, the float's IEEE bits go into Int32.
                            regInfo.Int32 = BitConverter.ToInt32(BitConverter.GetBytes((float)value), 0);
                        }
                        else if (type == typeof(UInt32))
                        {
                            regInfo.Comment.ViewType = RegViewType.UInt32;
                            // The bits are reinterpreted, so 4294967295 becomes -1 in Int32.
                            regInfo.Int32 = BitConverter.ToInt32(BitConverter.GetBytes((UInt32)value), 0);
                        }
                        else if (type == typeof(Int32))
                        {
                            regInfo.Comment.ViewType = RegViewType.Int32;
                            regInfo.Int32 = (Int32)value;
                        }
                        else if (type == typeof(UInt16))
                        {
                            regInfo.Comment.ViewType = RegViewType.UShort;
                            // 65535 is stored as -1 in Short; the UShort view type marks it as
                            // unsigned.
                            regInfo.Short = BitConverter.ToInt16(BitConverter.GetBytes((UInt16)value), 0);
                        }
                        else if (type == typeof(Int16))
                        {
                            regInfo.Comment.ViewType = RegViewType.Short;
                            regInfo.Short = (Int16)value;
                        }
                        else
                        {
                            regInfo.Comment.ViewType = RegViewType.String;
                            // Any other type, such as bool or DateTime, is kept in its default
                            // string form, for example "True".
                            regInfo.StringValue = $"{value}";
                        }
                    }
                    else
                    {
                        regInfo.State = RegState.Bad;
                    }
                    // Entries are keyed by name, so a name requested twice makes Add throw.
                    dictionaries.Add(regInfo.RegName, regInfo);
                }
                return dictionaries;
            }
            return null;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // length is not used; the input is split on '|' without trimming.
            return ReadNReg(regName.Split('|').ToList());
        }

        public override Dictionary<string, RegInfo> GetRegisters(string regNameRange)
        {
            // No server read is made: each name gets an empty string-view register, and a repeated
            // name makes Add throw.
            var addresses = regNameRange.Split('|');
            Dictionary<string, RegInfo> _all = new Dictionary<string, RegInfo>();
            foreach (var address in addresses)
            {
                _all.Add(address, new RegInfo()
                {
                    RegName = address,
                    Protocol = this,
                    Comment = new RegAnnotation()
                    {
                        ViewType = RegViewType.String
                    }
                });
            }
            return _all;
        }

        public override void Dispose()
        {
            // The flag is set first so that the connect loop exits once woken; the final Set wakes
            // a thread that is waiting between attempts.
            IsDisposed = true;
            _opcUaClient.Disconnect();
            base.Dispose();
            ConnectLock.Set();
        }
        #endregion

        #region 静态方法
        /// <summary>
        /// 连接opcUa服务器
        /// </summary>
        /// <param name="config">连接服务器配置</param>
        /// <returns></returns>
        public static OpcUaClient CreateRunClient(OpcUaConfig config)
        {
            // Each call makes a new client; on success the caller owns it and must disconnect it.
            OpcUaClient uaClient = new OpcUaClient();
            try
            {
                uaClient.UseSecurity = config.UseSecurity;
                switch (config.LoginMode)
                {
                    case LoginMode.Anonymous:
                        //匿名登录
                        uaClient.UserIdentity = new UserIdentity(new AnonymousIdentityToken());
                        break;
                    case LoginMode.Certificate:
                        //证书登录
                        X509Certificate2 certificate = new X509Certificate2(config.CertPath, config.CertKey, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                        uaClient.UserIdentity = new UserIdentity(certificate);
                        break;
                    case LoginMode.User:
                        //用户密码登录
                        uaClient.UserIdentity = new UserIdentity(config.UserName, config.Password);
                        break;
                }
                // The config timeout, 1000 ms by default, bounds each service call.
                uaClient.AppConfig.TransportQuotas.OperationTimeout = config.Timeout;
                uaClient.ConnectServer(config.UAUrl);
                if (uaClient.Connected == false)
                {
                    Trace.WriteLine(config.UAUrl + " 连接失败");
                    // A client that did not connect is disconnected, and null is returned.
                    uaClient.Disconnect();
                }
                else
                {
                    Trace.WriteLine(config.UAUrl + " 连接成功");

                    if (config.OutputLog)
                    {
                        // Logging is switched on only after a successful connection.
                        uaClient.SetLogPathName(config.LogPath + "opcua.log",true);
                    }
                    return uaClient;
                }
            }
            catch (Exception e1)
            {
                Trace.WriteLine( e1?.Message??"");
                // Exceptions, such as a certificate that cannot be loaded, are traced and give
                // null.
                uaClient.Disconnect();
            }
            return null;
        }

        /// <summary>
        /// 连接opcUa服务器
        /// </summary>
        /// <param name="config">连接服务器配置</param>
        /// <returns></returns>
        public static bool ServerTest(OpcUaConfig config)
        {
            // Returns true only if a connection could be made; the test client is closed right
            // away.
            var uaClient = CreateRunClient(config);
            if (uaClient != null)
            {
                uaClient.Disconnect();
                return true;
            }
            return false;

        }

        /// <summary>
        /// 获取服务器根节点所有信息
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ReferenceDescriptionCollection GetServerRootNode(Session session)
        {
            // Browsing starts at the standard Objects folder.
            return GetChildNode(session, ObjectIds.ObjectsFolder);
        }

        /// <summary>
        /// 获取父节点下的所有节点
        /// </summary>
        /// <param name="session"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public static ReferenceDescriptionCollection GetChildNode(Session session, NodeId parentNode)
        {
            
            var nodesToBrowse = new BrowseDescriptionCollection();

            // The same node is browsed forward twice: once over Aggregates with its subtypes, such
            // as HasComponent and HasProperty, and once over Organizes. Both folder members and
            // components are therefore returned, and the class mask covers all eight node classes.
            var nodeToBrowse = new BrowseDescription
            {
                NodeId = parentNode,
                BrowseDirection = BrowseDirection.Forward,
                ReferenceTypeId = ReferenceTypeIds.Aggregates,
                IncludeSubtypes = true,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable | NodeClass.Method | NodeClass.ObjectType | NodeClass.VariableType | NodeClass.ReferenceType | NodeClass.DataType | NodeClass.View),
                ResultMask = (uint)BrowseResultMask.All
            };
            var nodeToBrowse2 = new BrowseDescription
            {
                NodeId = parentNode,
                BrowseDirection = BrowseDirection.Forward,
                ReferenceTypeId = ReferenceTypeIds.Organizes,
                IncludeSubtypes = true,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable | NodeClass.Method | NodeClass.ObjectType | NodeClass.VariableType | NodeClass.ReferenceType | NodeClass.DataType | NodeClass.View),
                ResultMask = (uint)BrowseResultMask.All
            };
            nodesToBrowse.Add(nodeToBrowse);
            nodesToBrowse.Add(nodeToBrowse2);

            return FormUtils.Browse(session, nodesToBrowse, false);
        }

        /// <summary>
        /// 获取节点值
        /// </summary>
        /// <param name="session"></param>
        /// <param name="nodeIds"></param>
        /// <returns></returns>
        public static DataValue[] ReadOneNodeFiveAttributes(Session session, List<NodeId> nodeIds)
        {
            var nodesToRead = new ReadValueIdCollection();
            // Null or empty input returns null without calling the server.
            if (nodeIds != null && nodeIds.Count != 0)
            {
                foreach (var id in nodeIds)
                {
                    // Each node gets five reads in a fixed order: NodeClass, Value, AccessLevel,
                    // DisplayName, Description. Attribute k of node n sits at index n*5+k, so the
                    // DisplayName of the third node (n = 2) is at 13.
                    nodesToRead.Add(new ReadValueId()
                    {
                        NodeId = id,
                        AttributeId =Attributes.NodeClass
                    });
                    nodesToRead.Add(new ReadValueId()
                    {
                        NodeId = id,
                        AttributeId = Attributes.Value
                    });
                    nodesToRead.Add(new ReadValueId()
                    {
                        NodeId = id,
                        AttributeId = Attributes.AccessLevel
                    });
                    nodesToRead.Add(new ReadValueId()
                    {
                        NodeId = id,
                        AttributeId = Attributes.DisplayName
                    });
                    nodesToRead.Add(new ReadValueId()
                    {
                        NodeId = id,
                        AttributeId = Attributes.Description
                    });
                }

                (session).Read(null,
                                   0, TimestampsToReturn.Neither,
                                   nodesToRead,
                                   out var results,
                                   out var diagnosticInfos);

                // The read above uses maxAge 0, asking for current values without timestamps;
                // these checks throw when the results or diagnostics do not line up with the
                // requests.
                ClientBase.ValidateResponse(results, nodesToRead);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToRead);

                return results.ToArray();
            }
            return null;
        }
        #endregion
    }
}
