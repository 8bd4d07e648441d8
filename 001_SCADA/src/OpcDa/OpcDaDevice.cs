/*
 * Exposes an OPC DA server as a read-only virtual device whose registers hold item values as
 * strings. The constructor takes the server settings from an OpcDaComm and connects. BeginListen
 * then registers the names with the base class and creates one OPC group for them, with one item
 * per name. It reads every item once from the device and subscribes to the group's data-change
 * event. Both the initial read and later notifications go through RefreshReg, which maps each
 * item's client id back to its register name through a shared dictionary; scanning only checks
 * server status, and writes are refused.
 */
using OPC.Data;
using OPC.Data.Class;
using OPC.Data.Enum;
using OPC.Data.Struct;
using SCADA;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace SCADA.OpcDa
{
    /// <summary>
    /// 此协议类，实现oPC，供其它设备访问。
    /// </summary>
    [Attr.Company("OPC")]
    [Attr.DefaultCommWay(typeof(OpcDaComm))]
    [DisplayName("OpcDa设备")]
    [Description("此协议支持OpcDa")]
    public class OpcDaDevice : VirtualDevice
    {
        #region 自定义属性区

        public OpcDaConfig OpcDaConfig { get; private set; }
        private OpcDaConfig _protocolConfig;
        private OPCServer _opcServer;
        private Dictionary<OPCGroup, IList<OPCItemResult>> _opcGroupItems;
        private Dictionary<OPCGroup, IList<OPCItemResult>> _onlyWriteOpcGroupItems;
        Timer _timer;
        private List<String> address { get; set; } = new List<string>();
        #endregion

        #region 构造方法区

        /// <summary>
        /// Maps each item's client id, which is the hash of its register name, back to that name.
        /// AddOpcGroupItems fills it and RefreshReg reads it. Adding a name already present throws,
        /// and AddOpcGroup turns that into a false result.
        /// </summary>
        private Dictionary<int, string> _opcItemToRegNameMap = new Dictionary<int, string>();
        public OpcDaDevice(IComm comm, int address)
        {
            if (_opcServer == null)
            {
                // If comm is not an OpcDaComm, the config is null and is passed to the server
                // object as is.
                OpcDaConfig = (comm as OpcDaComm)?.OpcDaConfig;
                _opcServer = new OPCServer(OpcDaConfig);
                _opcGroupItems = new Dictionary<OPCGroup, IList<OPCItemResult>>();
                _onlyWriteOpcGroupItems = new Dictionary<OPCGroup, IList<OPCItemResult>>();         
                _opcServer.Connect();
            }
        }

        /// <summary>
        /// The string address is ignored; construction is the same as with address 0.
        /// </summary>
        public OpcDaDevice(IComm comm, string address) : this(comm, 0)
        {
        }

        #endregion
        /// <summary>
        /// A scan reports only whether the server answers with a usable state; values arrive
        /// through the group's change event, not here.
        /// </summary>
        protected override bool OnScan()
        {
            return CheckOpcServerLoop(null);
        }
        public override void BeginListen(string regNames, int pollTime = 500)
        {
            if (!String.IsNullOrEmpty(regNames))
            {
                // Leading and trailing '|' are removed before splitting, so "|A|B|" yields A and
                // B, while "A||B" keeps an empty name in the middle.
                BeginListen(regNames.Trim('|').Split('|').ToList(), pollTime);
                return;
            }
            // Null or empty input still listens, with no register names.
            BeginListen(new List<string>(), pollTime);
        }
        public override bool OnBeforeScan(List<string> regNames)
        {
            address = regNames;
            foreach (var regName in regNames)
            {
                // Each register starts at 0, is read-only and shows as a string, matching the
                // string values RefreshReg writes.
                RegInfo reg = new RegInfo(this, regName, 0);
                reg.Comment.ViewType = RegViewType.String;
                reg.Comment.IsReadOnly = true;
                AddVarToListenReg(regName, reg);
            }
            return true;
        }

        public override void Dispose()
        {
            // Base cleanup runs before the server is disconnected.
            base.Dispose();
            if (_opcServer != null)
                _opcServer.DisConnect();
        }


        /// <summary>
        /// Writing is not supported; the result always converts from false.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return (ExecuteResult<bool>)false;
        }


        /// <summary>
        /// Returns false when the status call fails, throws a COMException, or reports a state
        /// other than test, no-config, suspended or running. Any other exception is swallowed and
        /// the result is true. The parameter is not read.
        /// </summary>
        private bool CheckOpcServerLoop(Object status)
        {
            OPCServerStatus serverStatus;

            try
            {
                if (!_opcServer.GetStatus(out serverStatus))
                    return false;

                //服务器可用的状态值
                if (serverStatus.dwServerState != OPCSERVERSTATE.OPC_STATUS_TEST
                    && serverStatus.dwServerState != OPCSERVERSTATE.OPC_STATUS_NOCONFIG
                    && serverStatus.dwServerState != OPCSERVERSTATE.OPC_STATUS_SUSPENDED
                    && serverStatus.dwServerState != OPCSERVERSTATE.OPC_STATUS_RUNNING)

                    return false;

            }
            catch (Exception ex)
            {
                if (ex is COMException)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 添加分组项
        /// </summary>
        /// <param name="opcGroup">分组</param>
        /// <param name="regNames">项</param>
        /// <returns></returns>
        private OPCItemResult[] AddOpcGroupItems(OPCGroup opcGroup, IList<string> regNames)
        {
            List<OPCItem> itemsList = new List<OPCItem>(regNames.Count);

            for (short i = 0; i < regNames.Count; i++)
            {
                string regName = regNames[i];
                // The loop index becomes the item's wReserved value; the client id comes from the
                // name alone.
                OPCItem opcItem = CreateOpcGroupItem(regName, i);
                itemsList.Add(opcItem);
                // Recorded here so that notifications, which carry only the client id, can find
                // the register name.
                _opcItemToRegNameMap.Add(opcItem.ClientId, regName);
            }

            //向OPC分组添加读取项集合
            return opcGroup.AddItems(itemsList.ToArray(), true);
        }

        /// <summary>
        /// 创建组下的项
        /// </summary>
        /// <param name="address"></param>
        /// <param name="index">序号</param>
        /// <returns></returns>
        private OPCItem CreateOpcGroupItem(string address,short index)
        {
            // VT_EMPTY asks the server for the item's own canonical data type, so no conversion is
            // requested. The client id is the name's string hash, so equal names share one id.
            return new OPCItem()
            {
                bActive = true,
                ClientId = address.GetHashCode(),
                ItemID = address,
                szAccessPath = String.Empty,
                vtRequestedDataType = (int)System.Runtime.InteropServices.VarEnum.VT_EMPTY,
                wReserved = index,
                dwBlobSize = 0,
                pBlob = System.IntPtr.Zero
            };
        }


        private bool AddOpcGroup(List<string> regNames,int updateRate)
        {
            bool reslut;

            try
            {
                //添加新的分组
                var opcGroup = _opcServer.AddGroup($"RWOpcGroup_{regNames.GetHashCode()}", regNames.GetHashCode(), updateRate, 0f, true);
                // List<T> does not override GetHashCode, so the group name and client handle above
                // come from this list instance, not its contents. A null group means the server
                // did not create one.
                if (opcGroup == null)
                    return false;

                //启动异步读写
                opcGroup.InitAsyn();
                //注册事件
                opcGroup.DataChanged += OpcGroupDataChanged;

                OPCItemResult[] itemResults = AddOpcGroupItems(opcGroup, regNames);

                // Without item results, the group gets no cache entry and no initial read is made.
                if (itemResults == null || itemResults.Length == 0)
                    return false;

                // The group is kept with its item results; their server handles drive the sync
                // read below.
                _opcGroupItems.Add(opcGroup, itemResults);

                //本地缓存并查询数据同步数据
                OPCItemValue[] items = opcGroup.SyncReadItems(OPCDATASOURCE.OPC_DS_DEVICE, itemResults.Select(m => m.ServerId).ToArray());
                // Read values get client ids matching their names by position, which relies on the
                // server returning them in request order. The bound is the shorter of the two
                // lists, so with 3 names and 2 values only 2 are set.
                for (int i = 0; i < (items.Length > regNames.Count ? regNames.Count : items.Length); i++)
                {
                    items[i].ClientId = regNames[i].GetHashCode();
                }
                // Seeds the registers with the values just read from the device.
                RefreshReg(items);

                reslut = true;
            }
            catch (Exception)
            {
                // Any exception, including a duplicate register name in the id map, yields false.
                reslut = false;
            }
            return reslut;
        }

        /// <summary>
        /// 刷新寄存器值
        /// </summary>
        /// <param name="values"></param>
        private void RefreshReg(OPCItemValue[] values)
        {
            foreach(var item in values)
            {
                // Every value's client id must already be in the map, because the indexer throws
                // otherwise; names not being listened to are skipped.
                if (ListenReg.ContainsKey(_opcItemToRegNameMap[item.ClientId]))
                {
                    // Values are stored in their string form; a null value becomes an empty
                    // string.
                    ListenReg[_opcItemToRegNameMap[item.ClientId]].StringValue = $"{item.Value}";
                }
            }
        }

        public override void BeginListen(List<string> regNames, int pollRate = 500)
        {
            // The base call comes first so that ListenReg can hold the names by the time
            // AddOpcGroup's initial read reaches RefreshReg.
            base.BeginListen(regNames, pollRate);
            AddOpcGroup(regNames, pollRate);
        }



        /// <summary>
        /// OPC值更新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">值</param>
        private void OpcGroupDataChanged(object sender, DataChangeEventArgs e)
        {
            // A failed HRESULT or an empty batch is dropped without touching any register.
            if (HRESULTS.Failed(e.Error) || e.Values == null || e.Values.Length == 0)
            {
                return;
            }
            RefreshReg(e.Values);
        }
    }
}
