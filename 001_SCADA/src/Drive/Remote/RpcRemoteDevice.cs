/*
 * Proxies a device that lives in another SCADA process over an RPC channel. RpcRemoteDevice<T>
 * holds a local instance of the driver type T only to parse register names, keep annotations and
 * encode write bytes. Reads, bit sets and writes are sent as named RPC calls whose first argument
 * is the remote device address. Each scan polls GetDeviceInfo, and only when the remote's last
 * value-change time is newer than the last pulled timestamp, or the connection state differs, does
 * it fetch changed registers and copy them into the local RegInfo objects. The DTO classes carry
 * register values, annotations and protocol summaries across the wire. OnBeforeScan has to run
 * before the first scan, because it fills ListenReg from the local driver.
 */
using Newtonsoft.Json;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace SCADA.Drive.Remote
{
    /// <summary>
    /// Flat summary of a protocol instance for transfer. RegInfoDto fills only DeviceID,
    /// TargetDevice, DeviceAddress and ConnectState.
    /// </summary>
    public class PropotcolDto
    {
        public string DeviceID { get; set; }
        public string DeviceDesc { get; set; }
        public string ProtoclType { get; set; }
        public string TargetDevice { get; set; }
        public int DeviceAddress { get; set; }

        public ConnectStates ConnectState { get; set; }

        public string CommWay { get; set; }
        public string CommParameter { get; set; }
        public RunState RunState { get; set; }
    }
    /// <summary>
    /// Annotation shape for transfer. The JSON uses the short property names ("S", "O", "RN" and so
    /// on), so both ends must agree on them. The two implicit operators let a RegAnnotation and
    /// this DTO be used in place of each other.
    /// </summary>
    public class RegAnnotationDto
    {
        /// <summary>
        /// When the JSON omits Scale or Offset, the initial values 1 and 0 remain; an explicit null
        /// in the JSON sets null.
        /// </summary>
        [XmlAttribute("Scale"), DisplayName("缩放")]
        [JsonProperty("S")]
        public double? Scale { get; set; } = 1;
        [DisplayName("偏移"), XmlAttribute("Offset")]
        [JsonProperty("O")]
        public double? Offset { get; set; } = 0;
        [DisplayName("分组")]
        [JsonProperty("GN")]
        public string GroupName { get; set; }

        [JsonProperty("RN")]
        public string RegName { get; set; }


        [XmlAttribute("ViewType"), DisplayName("数据类型")]
        [JsonProperty("VT")]
        public RegViewType ViewType { get; set; }
        [DisplayName("只读")]
        [JsonProperty("RO")]
        public bool IsReadOnly { get; set; }
        [DisplayName("注释")]
        [JsonProperty("Ann")]
        public string Annotation { get; set; }
        [DisplayName("变量名称")]
        [JsonProperty("Var")]
        public string Variable { get; set; }
        [XmlAttribute("Unit"), DisplayName("单位")]
        [JsonProperty("U")]
        public string Unit { get; set; }

        [XmlAttribute("StringLength")]
        [JsonProperty("SL")]
        public int? StringLength { get; set; }

        [XmlAttribute("StringSquence"), DisplayName("字符串顺序")]
        [JsonProperty("SS")]
        public StringSeq? StringSquence { get; set; }


        [DisplayName("字节顺序")]
        [JsonProperty("BS")]
        public int ByteSequence { get; set; }

        [XmlAttribute("StringEncoding"), DisplayName("字符编码")]
        [JsonProperty("SE")]
        public StringEncoding? StringEncoding { get; set; }

        [XmlAttribute("OutputLog"), DisplayName("输出日志")]
        [JsonProperty("OL")]
        public bool OutputLog { get; set; }

        [DisplayName("格式化")]
        [JsonProperty("SF")]
        public string StringFormat { get; set; }

        /// <summary>
        /// Copies all fifteen fields one to one. The argument must not be null, since its members
        /// are read directly.
        /// </summary>
        public static implicit operator RegAnnotationDto(RegAnnotation annotation)
        {
            return new RegAnnotationDto()
            {
                Scale = annotation.Scale,
                Offset = annotation.Offset,
                Annotation = annotation.Annotation,
                Unit = annotation.Unit,
                Variable = annotation.Variable,
                ViewType = annotation.ViewType,
                RegName = annotation.RegName,
                StringLength = annotation.StringLength,
                StringSquence = annotation.StringSquence,
                IsReadOnly = annotation.IsReadOnly,
                GroupName = annotation.GroupName,
                OutputLog = annotation.OutputLog,
                ByteSequence = annotation.ByteSequence,
                StringEncoding = annotation.StringEncoding,
                StringFormat = annotation.StringFormat
            };
        }

        /// <summary>
        /// Reverse of the conversion above, field for field, so a round trip keeps every annotation
        /// value.
        /// </summary>
        public static implicit operator RegAnnotation(RegAnnotationDto dto)
        {
            return new RegAnnotation()
            {
                Scale = dto.Scale,
                Offset = dto.Offset,
                Annotation = dto.Annotation,
                Unit = dto.Unit,
                Variable = dto.Variable,
                ViewType = dto.ViewType,
                RegName = dto.RegName,
                StringLength = dto.StringLength,
                StringSquence = dto.StringSquence,
                IsReadOnly = dto.IsReadOnly,
                GroupName = dto.GroupName,
                OutputLog = dto.OutputLog,
                ByteSequence = dto.ByteSequence,
                StringEncoding = dto.StringEncoding,
                StringFormat = dto.StringFormat
            };
        }
    }
    public class RegInfoDto
    {
        public RegInfoDto() { }
        /// <summary>
        /// Copies only the listed fields. Float, Double, StringValue and LastValueChangeTime keep
        /// their defaults. reg.Protocol must be non-null because four of its members are read.
        /// </summary>
        public RegInfoDto(RegInfo reg)
        {
            this.RegName = reg.RegName;
            this.Value = reg.Value;
            this.Short = reg.Short;
            this.OldValue = reg.OldValue;
            this.Int32 = reg.Int32;
            this.Int64 = reg.Int64;
            this.LastUpdateTime = reg.LastUpdateTime;
            this.Address = reg.Address;
            this.AreaName = reg.AreaName;
            this.Comment = reg.Comment;
            this.Reading = reg.Reading;
            this.State = reg.State;
            // The driver object is reduced to four identity and state fields, so only plain data
            // crosses the wire.
            this.Protocol = new PropotcolDto()
            {
                DeviceID = reg.Protocol.DeviceID,
                TargetDevice = reg.Protocol.TargetDevice,
                DeviceAddress = reg.Protocol.DeviceAddress,
                ConnectState = reg.Protocol.ConnectState
            };
        }
        public string AreaName { get; set; }
        public int Address { get; set; }
        public int? Value { get; set; }
        public string RegName { get; set; }

        public int? OldValue { get; set; }
        public int Int32 { get; set; }
        public float Float { get; set; }
        public long Int64 { get; set; }
        public double Double { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime LastValueChangeTime { get; set; }
        public RegState State { get; set; }
        public PropotcolDto Protocol { get; set; }
        public string Reading { get; set; }
        public RegAnnotation Comment { get; set; }
        public short Short { get; set; }

        public string StringValue { get; set; }

        /// <summary>
        /// The new RegInfo has no Protocol, and State, Reading and StringValue are not carried
        /// over. Callers such as ReadNReg set Protocol afterwards.
        /// </summary>
        public RegInfo ToRegInfo()
        {
            return new RegInfo()
            {
                RegName = this.RegName,
                Short = this.Short,
                Value = this.Value,
                Int32 = this.Int32,
                Int64 = this.Int64,
                Address = this.Address,
                Comment = this.Comment,
                AreaName = this.AreaName,
                LastUpdateTime = this.LastUpdateTime,
                LastValueChangeTime = this.LastValueChangeTime
            };
        }
    }

    /// <summary>
    /// 远程设备协议
    /// </summary>
    [DisplayName("远程设备")]
    [Description("此协议支持SCADA远程设备")]
    [Attr.DefaultCommWay(typeof(TcpComm), Port = 7880)]
    public class RpcRemoteDevice<T> : BaseDevice where T : BaseDevice
    {
        /// <summary>
        /// Set only when the constructor's comm is a BaseRpcComm. Every remote call in this class
        /// goes through it.
        /// </summary>
        private BaseRpcComm RpcComm { get; }

        /// <summary>
        /// Remote timestamp of the last change set pulled. It is sent as the cutoff to
        /// GetNewListenRegValue. MinValue means nothing has been pulled yet, which OnScan treats as
        /// a first full pull.
        /// </summary>
        DateTime lastUpdateDate = DateTime.MinValue;
        /// <summary>
        /// Remote device id, passed as the first argument of every RPC.
        /// </summary>
        string DevcieAddress = "";
        private RpcRemoteDevice()
        {

        }
        /// <summary>
        /// Backing cache for SubListenReg; it is filled on first access and never rebuilt.
        /// </summary>
        List<RegInfo> _subListenReg;
        public T RealDevice { get; set; }

        /// <summary>
        /// Activator.CreateInstance receives the arguments (null, "0"), so T must have a
        /// two-parameter constructor that accepts them. The resulting local driver has no comm of
        /// its own.
        /// </summary>
        public RpcRemoteDevice(IComm commWay, string deviceID)
        {
            this.Comm = commWay;
            if (commWay is BaseRpcComm rcp)
            {
                this.RealDevice = (T)System.Activator.CreateInstance(typeof(T), null, "0");
                RpcComm = rcp;
                DevcieAddress = deviceID;
                // On disconnect the handler below resets lastUpdateDate, so the next connected
                // scan asks for everything again.
                RpcComm.ConnectStateChanged += RpcComm_ConnectStateChanged;
            }
        }

        private void RpcComm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            if (e.ConnectState == ConnectStates.UnConnect)
            {
                lastUpdateDate = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Forwards a numeric address as its decimal string.
        /// </summary>
        public RpcRemoteDevice(IComm commWay, int deviceAdderss) : this(commWay, deviceAdderss.ToString())
        {
        }

        public bool IsCommunicationEstablished { get; set; }
        private RemoteDeviceInfo GetDeviceInfo()
        {
            // Waits up to 3000 ms. A null reply makes OnScan mark every listened register Bad.
            return this.RpcComm.RpcCall<RemoteDeviceInfo>("GetDeviceInfo", new object[] { DevcieAddress }, 3000);

        }
        private Dictionary<string, RegInfoDto> GetListenReg()
        {
            // Asks for registers changed since lastUpdateDate. The reply is keyed by register
            // name, and OnScan matches those keys against RegName.
            return this.RpcComm.RpcCall<Dictionary<string, RegInfoDto>>("GetNewListenRegValue", new object[] { DevcieAddress, lastUpdateDate }, 3000);
        }

        /// <summary>
        /// The local driver builds ListenReg from the names, and this proxy adopts it. Each
        /// register's Protocol is repointed to the proxy, and its PropertyChanged is hooked, so
        /// property changes on those registers reach RegInfo_PropertyChanged.
        /// </summary>
        public override bool OnBeforeScan(List<string> regNames)
        {
            this.RealDevice?.OnBeforeScan(regNames);
            ListenReg = RealDevice.ListenReg;
            foreach (var item in ListenReg)
            {
                item.Value.Protocol = this;
                item.Value.PropertyChanged += RegInfo_PropertyChanged;
            }
            foreach (var item in SystemReg)
            {
                item.Value.PropertyChanged += RegInfo_PropertyChanged;
            }
            return base.OnBeforeScan(regNames);
        }

        /// <summary>
        /// Keeps only entries whose key equals the register's own RegName, so an entry stored under
        /// another key is not updated by OnScan. The list is cached on first use and does not see
        /// later ListenReg changes.
        /// </summary>
        private List<RegInfo> SubListenReg => _subListenReg ?? (_subListenReg = (from t in ListenReg
                                                                                 where t.Key == t.Value.RegName
                                                                                 select t.Value).ToList());
        /// <summary>
        /// Returns true only when the comm is Good and the remote reports Connected. Every other
        /// path marks all listened registers Bad and returns false.
        /// </summary>
        protected override bool OnScan()
        {
            if (this.Comm.State == CommWayState.Good)
            {
                var deviceInfo = GetDeviceInfo();
                if (deviceInfo != null && deviceInfo.ConnectState == ConnectStates.Connected)
                {
                    // Pulls data only when something changed remotely since the last pull, or when
                    // the local connect state has to catch up.
                    if (deviceInfo.LastValueChangeTime > lastUpdateDate || this.ConnectState != deviceInfo.ConnectState)
                    {
                        this.ConnectState = deviceInfo.ConnectState;
                        foreach (var i in SubListenReg)
                        {
                            // The connect state is cast straight to RegState, so the two enums are
                            // matched by numeric value.
                            i.State = (RegState)deviceInfo.ConnectState;
                        }
                        var updateDatas = GetListenReg();
                        if (updateDatas != null)
                        {
                            foreach (var i in SubListenReg)
                            {
                                // Copies value fields, state and the remote change time, but
                                // stamps LastUpdateTime with the local clock.
                                if (updateDatas.ContainsKey(i.RegName))
                                {
                                    i.Value = updateDatas[i.RegName].Value;
                                    i.Short = updateDatas[i.RegName].Short;
                                    i.Int32 = updateDatas[i.RegName].Int32;
                                    i.Int64 = updateDatas[i.RegName].Int64;
                                    i.StringValue = updateDatas[i.RegName].StringValue;
                                    i.LastUpdateTime = DateTime.Now;
                                    i.State = updateDatas[i.RegName].State;
                                    i.LastValueChangeTime = updateDatas[i.RegName].LastValueChangeTime;
                                }
                                else
                                {
                                    // On the first pull, a register missing from the reply is
                                    // marked Bad. On later pulls, absence only means the value did
                                    // not change.
                                    if (lastUpdateDate == DateTime.MinValue)
                                    {
                                        i.State = RegState.Bad;
                                    }
                                }
                            }
                            // Advanced only when a reply arrived, so a failed fetch repeats the
                            // same window on the next scan.
                            lastUpdateDate = deviceInfo.LastValueChangeTime;
                        }

                    }
                    else
                    {
                        // With no remote change, Good registers still get a fresh LastUpdateTime,
                        // so their timestamps keep advancing while values hold.
                        foreach (var item in ListenReg)
                        {
                            if (item.Value.State == RegState.Good)
                                item.Value.LastUpdateTime = DateTime.Now;
                        }
                    }

                    // The heartbeat bit is set over RPC. A failure increments ReadNGCnt but does
                    // not change the scan's result of true.
                    if (!string.IsNullOrEmpty(HeartHeatRegName) && !(bool)this.SetBit(HeartHeatRegName))
                    {
                        ReadNGCnt++;
                    }
                    return true;
                }
                else
                {
                    // The remote answered nothing or is not connected. Both timestamps are reset
                    // so that a later reconnect triggers a full pull.
                    this.LastValueChangeTime = DateTime.MinValue;
                    lastUpdateDate = DateTime.MinValue;
                    this.ConnectState = ConnectStates.UnConnect;
                    foreach (var i in ListenReg)
                    {
                        i.Value.State = RegState.Bad;
                    }
                    return false;
                }
            }
            // The comm itself is not Good, so no RPC is attempted.
            foreach (var i in ListenReg)
            {
                i.Value.State = RegState.Bad;
            }
            return false;
        }

        private void RPCClient_RegValueChanged(object sender, RegValueChangedEventArgs e)
        {
            // The sender must be a RegInfoDto; the event is re-raised with a RegInfo built by
            // ToRegInfo.
            RegInfoDto dto = (RegInfoDto)sender;
            this.OnRegValueChanged(dto.ToRegInfo(), e);
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // Reads on the remote side. Each returned DTO becomes a RegInfo whose Protocol is then
            // set to this proxy.
            var d = this.RpcComm.RpcCall<Dictionary<string, RegInfoDto>>("ReadNReg", new object[] { DevcieAddress, regName, length }, 3000).ToDictionary(t => t.Key, t => t.Value.ToRegInfo());
            foreach (var item in d)
            {
                item.Value.Protocol = this;
            }
            return d;
        }

        public override ExecuteResult<bool> ResetBit(string regName)
        {
            // Returns the remote result unchanged; the remote device address goes first in the
            // argument array.
            var flag = this.RpcComm.RpcCall<ExecuteResult<bool>>("ResetBit", new object[] { DevcieAddress, regName }, 3000);
            return flag;
        }

        public override ExecuteResult<bool> SetBit(string regName)
        {
            // Used by OnScan for the heartbeat, with the same 3000 ms timeout as the other calls.
            return this.RpcComm.RpcCall<ExecuteResult<bool>>("SetBit", new object[] { DevcieAddress, regName }, 3000);
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // The word values are sent as one int[] argument.
            return this.RpcComm.RpcCall<ExecuteResult<bool>>("WriteReg", new object[] { DevcieAddress, regName, @params }, 3000);
        }

        public override ExecuteResult<bool> WriteObject(string regName, System.Text.Encoding encoding, params object[] objs)
        {
            // Parsing and byte encoding happen locally on RealDevice, and the encoded words are
            // then sent through WriteReg. Only the first register's area is checked, and bit areas
            // are rejected with an exception. An unparsable name returns a failed result instead
            // of throwing.
            var ranges = RealDevice.GetRegisters(regName);
            if (ranges.Count > 0)
            {
                var item = ranges.FirstOrDefault();
                if (item.Value.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    throw new Exception(regName + " 是位寄存器不支持字符串写入");
                }
                var item2 = ranges.FirstOrDefault();
                var writeBuffers = RealDevice.GetWriteByte(item2.Value, encoding, objs);

                return WriteReg(regName, writeBuffers.ToArray());
            }
            else
            {
                return new ExecuteResult<bool>() { IsSucceed = false, ErrorMessage = regName + " 寄存器地址格式不正确" };
            }
        }

        public override bool WriteMulReg(Dictionary<string, string> values, System.Text.Encoding encoding = null)
        {
            // The values and the encoding object are placed directly in the RPC argument array,
            // and the call's ExecuteResult is cast to bool.
            var found = RpcComm.RpcCall<ExecuteResult<bool>>("WriteMulReg", new object[] { DevcieAddress, values, encoding }, 3000);
            return (bool)found;
        }
        public override void Dispose()
        {
            base.Dispose();

        }

        public override Dictionary<string, RegInfo> GetRegisters(string regNameRanges)
        {
            // Names are parsed locally without any RPC. Each resulting register gets this proxy as
            // its Protocol, so operations on it go to the remote.
            Dictionary<string, RegInfo> regs = RealDevice.GetRegisters(regNameRanges);
            if (regs != null)
            {
                foreach (var item in regs)
                {
                    item.Value.Protocol = this;
                }
            }
            return regs;
        }
        /// <summary>
        /// 设置注解
        /// </summary>
        public override void SetRegAnnotation(IEnumerable<RegAnnotation> regAnnotations)
        {
            // Annotations live only on the local driver instance and are not sent to the remote.
            this.RealDevice?.SetRegAnnotation(regAnnotations);
        }

        public override RegArea GetRegArea(string regName)
        {
            // Area lookup is answered locally; the result is null when RealDevice is null.
            return this.RealDevice?.GetRegArea(regName);
        }
    }

    /// <summary>
    /// Shape of the GetDeviceInfo reply. ConnectState decides whether OnScan proceeds, and
    /// LastValueChangeTime is compared with lastUpdateDate.
    /// </summary>
    class RemoteDeviceInfo
    {
        public string Device { get; set; }
        public ConnectStates ConnectState { get; set; }
        public string CommInfo { get; set; }
        public DateTime LastValueChangeTime { get; set; }
    }
}
