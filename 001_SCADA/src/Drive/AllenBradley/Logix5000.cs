/*
 * Reads Logix controller tags over a session-based CIP exchange. ReadNReg performs the handshake,
 * builds a CIPCmd from the tag text, sends it under a lock on the shared Comm, and turns each
 * returned message item into RegInfo entries named after the tag, or after each element for array
 * tags. The constructor registers one register area per CIP data type and indexes them by name,
 * and reply handling needs that index to hold every type the controller reports. For polling,
 * GetRegsRange packs listened registers into packages whose estimated request size stays below 600
 * bytes, collapsing array elements into a name(min,max) range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.CIP;
namespace SCADA.Drive.AllenBradley
{
    /// <summary>
    /// AB PLC CIP 协议 AB 自己定义的CIP 协议 
    /// 主要是将其包装成 EIP 协议再发送的
    /// </summary>
    ///
    [DisplayName("Logix5000")]
    [Description("AB Logix5000 系列 驱动  默认为TCP通信端口:44818")]
    [DefaultCommWay(typeof(TcpComm), Port = 44818, CanShare = false)]
    public class Logix5000:BaseCIP
    {
        public Logix5000(IComm comm, int addr) : base(comm, addr)
        {
            // Every area allows addresses 0 to 255 and uses the CipDataType name as AreaName,
            // because ReadNReg finds the area for a reply item by CipDataType.ToString().
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Bool.ToString(), AreaDescription = "bool寄存器", AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Byte.ToString(), AreaDescription = "Byte寄存器", AddressWidth = AddressWidth.AddressLayoutByte, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Short.ToString(), AreaDescription = "Short寄存器", AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Int.ToString(), AreaDescription = "Int寄存器", AddressWidth = AddressWidth.AddressLayoutInt32, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Long.ToString(), AreaDescription = "Long寄存器", AddressWidth = AddressWidth.AddressLayoutLong, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.UShort.ToString(), AreaDescription = "UShort寄存器", AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.UInt.ToString(), AreaDescription = "UInt寄存器", AddressWidth = AddressWidth.AddressLayoutInt32, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.ULong.ToString(), AreaDescription = "ULong寄存器", AddressWidth = AddressWidth.AddressLayoutLong, RegDataType = RegDataType.Byte, AddressType = AddressType.OCT, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });

            // Float, Double and String set no RegDataType, so they keep the RegArea default;
            // String shares the Long address width.
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Float.ToString(), AreaDescription = "Float寄存器", AddressWidth = AddressWidth.AddressLayoutInt32, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.Double.ToString(), AreaDescription = "Double寄存器", AddressWidth = AddressWidth.AddressLayoutLong, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea() { AreaName = CipDataType.String.ToString(), AreaDescription = "String寄存器", AddressWidth = AddressWidth.AddressLayoutLong, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });

            // ToDictionary throws on a duplicate AreaName, so each data type can be registered
            // only once; a reply whose CipDataType has no entry here makes the lookup in ReadNReg
            // throw KeyNotFoundException.
            regAreaDic = RegAreas.ToDictionary(t => t.AreaName, t => t);
        }
        /// <summary>
        /// The string address is not used; this overload always builds the driver with address 0.
        /// </summary>
        public Logix5000(IComm comm, string addr) :this(comm,0)
        {

        }


        /// <summary>
        /// Maps a CIP data type name to its register area; filled once by the constructor and read
        /// by ReadNReg.
        /// </summary>
        Dictionary<string, RegArea> regAreaDic;
        /// <summary>
        /// Returns null when the handshake fails and an empty dictionary when the reply carries an
        /// error; otherwise it returns one entry per scalar tag, or one per element for array tags.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            if (Handshake())
            {
                var cmd = (CIPCmd)CreateCmd(regNameRange);
                // The session and connection IDs come from the handshake just done, so they are
                // set after Handshake and before sending.
                cmd.SessionID = SessionID;
                cmd.ConnectionID = ConnectedID;
                var msg = (CIPMessage)SendCmd(cmd);
                Dictionary<string, RegInfo> result = new Dictionary<string, RegInfo>();
                if (msg.ErrorMsg==null)
                {
                    // cmd.Tags, msg.Tags and msg.MessageItems share the index i, so the reply is
                    // expected to hold one item per requested tag, in request order.
                    for (int i = 0; i < cmd.Tags.Count; i++)
                    {
                        if (msg.Tags[i].IsArray)
                        {
                            // Element names use the controller index j, while index is the offset
                            // into the decoded lists; for StartAddress 3 and ReadLength 2 this
                            // gives T[3] from Data[0] and T[4] from Data[1].
                            for (int j = msg.Tags[i].StartAddress; j < msg.Tags[i].StartAddress+ msg.Tags[i].ReadLength; j++)
                            {
                                int index = j - msg.Tags[i].StartAddress;
                                RegInfo info = new RegInfo(this, $"{msg.Tags[i].TagName}[{j}]", regAreaDic[msg.MessageItems[i].CipDataType.ToString()],0);
                                // Each value kind is set only when its decoded list reaches this
                                // element, so a short reply leaves the remaining elements at
                                // RegInfo defaults.
                                if (msg.MessageItems[i].Data.Count > index)
                                {
                                    info.Value = msg.MessageItems[i].Data[index];
                                }
                                if (msg.MessageItems[i].Int32.Count > index)
                                {
                                    info.Int32 = msg.MessageItems[i].Int32[index];
                                }
                                if (msg.MessageItems[i].Int64.Count > index)
                                {
                                    info.Int64 = msg.MessageItems[i].Int64[index];
                                }
                                // A listened register created without a data type, such as the
                                // blank RegArea from GetRegistersByRangeName, gets its area the
                                // first time the controller reports the tag's type.
                                if (ListenReg.TryGetValue(info.RegName, out RegInfo oldInfo))
                                {
                                    if (oldInfo.RegArea.AreaName==null)
                                    {
                                        oldInfo.RegArea = RegAreas.FirstOrDefault(t => t.AreaName == msg.MessageItems[i].CipDataType.ToString());
                                    }
                                }
                                // Every element receives the whole item's String, not a
                                // per-element part.
                                info.StringValue = msg.MessageItems[i].String;
                                // Dictionary.Add throws if two tags produce the same register name
                                // in one reply.
                                result.Add(info.RegName,info);
                            }
                        }
                        else
                        {
                            // Scalar tags take only the first decoded value of each kind.
                            RegInfo info = new RegInfo(this, $"{msg.Tags[i].TagName}", regAreaDic[msg.MessageItems[i].CipDataType.ToString()], 0);
                            if (msg.MessageItems[i].Data.Count > 0)
                            {
                                info.Value = msg.MessageItems[i].Data[0];
                            }
                            if (msg.MessageItems[i].Int32.Count > 0)
                            {
                                info.Int32 = msg.MessageItems[i].Int32[0];
                            }
                            if (msg.MessageItems[i].Int64.Count > 0)
                            {
                                info.Int64 = msg.MessageItems[i].Int64[0];
                            }
                            if (ListenReg.TryGetValue(info.RegName, out RegInfo oldInfo))
                            {
                                if (oldInfo.RegArea.AreaName == null)
                                {
                                    oldInfo.RegArea = RegAreas.FirstOrDefault(t => t.AreaName == msg.MessageItems[i].CipDataType.ToString());
                                }
                            }
                            info.StringValue = msg.MessageItems[i].String;
                            result.Add(info.RegName, info);
                        }
                    }
                }
                return result;

            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// The tag text is stored as given, and DataLength is fixed at 1 whatever that text names.
        /// </summary>
        public BaseCmd CreateCmd(string tagName, DataDirect dataDirect = DataDirect.Read)
        {
            
            CIPCmd cmd = new CIPCmd();
            cmd.TagName = tagName;
            cmd.DataDirect = dataDirect;
            cmd.DataLength = 1;
            
            return cmd;
        }


        #region 根据目前情况暂未实现
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Returns a single register keyed by the full text, with an empty RegArea that ReadNReg
        /// fills in once data arrives; null or empty text gives an empty dictionary.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange)) return new Dictionary<string, RegInfo>();
            return new Dictionary<string, RegInfo>
            {
                { regNameRange,new RegInfo(this,regNameRange,new RegArea(),0)}
            };
        }
        protected override BaseCmd CreateCmd(RegArea regArea, int startAddress, int length, int slot, DataDirect dataDirect)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Transport failures never propagate: a missing Comm, a short reply or an exception each
        /// comes back as a CIPMessage with ErrorMsg set.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            CIPMessage crMsg = new CIPMessage(this, cmd.RegArea);
            if (Comm != null)
            {
                // Locking Comm keeps each request and its reply together when other callers use
                // the same channel.
                lock (Comm)
                {
                    try
                    {
                        // The first 24 bytes are the encapsulation header; ComputeLengthFromData
                        // reads its Length field to learn how many more bytes belong to this
                        // reply.
                        var response = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                        {
                            Length = 24,
                            ComputeLengthFromData = data =>
                            {
                                CIPHeader header = new CIPHeader(data.ToList());
                                return header.Length;
                            }
                    });
                        if (response?.Count >= 24)
                        {
                            // Tags are copied from the command so that ReadNReg can name the
                            // decoded items after the requested tags.
                            crMsg.Tags = ((CIPCmd)cmd).Tags;
                            crMsg.MessageBody = response.ToList();
                            return crMsg;
                        }
                        else
                        {
                            crMsg.ErrorMsg = $"{GetType()}头部长度不到46 字节";
                            return crMsg;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged through Print and reported in ErrorMsg instead
                        // of being rethrown.
                        ex.Print();
                        crMsg.ErrorMsg = ex.Message;
                        return crMsg;
                    }

                }
            }
            crMsg.ErrorMsg = "Comm is Null";
            return crMsg;
        }
        /// <summary>
        /// length is ignored, so the tag text alone decides what is read.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            return ReadNReg(regName);
        }
        #endregion
        #region Listen Function
        /// <summary>
        /// Groups listened registers into request packages. Each tag group costs 2 + padded name
        /// length + 4 + 2 bytes on top of a 116-byte base, and a new package is started before the
        /// estimate reaches 600.
        /// </summary>
        protected override List<ListenPackage> GetRegsRange(Dictionary<string, RegInfo> regs)
        {
            var result = new List<ListenPackage>();

            // Only a trailing [n] is stripped, so A[1] and A[2] group under A, while A[1].B stays
            // its own key.
            var regGroup = regs.Values.ToLookup(t=>System.Text.RegularExpressions.Regex.Replace(t.RegName,@"\[\d{1,}\]$", ""));
            int msgLength = 116;
            ListenPackage package = new ListenPackage { Regs = new List<RegInfo>() };
            for (int i = 0; i < regGroup.Count; i++)
            {
                string key;
                key = regGroup.ElementAt(i).Key;
                // Names are padded to an even length: Tank (4 characters) stays 4 and Tank1
                // becomes 6, so Tank1 adds 2+6+4+2 = 14 bytes.
                int itemNameLength = key.Length + key.Length % 2;
                // At msgLength 590, an item costing 14 would reach 604, so the current package is
                // closed and the item starts a fresh one counted from 116.
                if (msgLength+2+itemNameLength+4+2>=600)
                {
                    package.StartReg = package.StartReg.Trim(';');
                    result.Add(package);

                    msgLength = 116;
                    package = new ListenPackage { Regs = new List<RegInfo>() };
                }
                package.ReadLength++;
                package.Regs.AddRange(regGroup[key]);
                // A plain tag is written as its name. For an array group the indices are parsed
                // from the register names and written as key(min,max): T[3] and T[5] become
                // T(3,5), a range that also covers T[4].
                if (key==regGroup[key].FirstOrDefault().RegName)
                {
                    package.StartReg = package.StartReg + key + ";";
                }
                else
                {
                    IEnumerable<int> region = regGroup[key].Select(t => t.RegName.Replace(key, "").Trim('[').Trim(']')).Select(t=>int.Parse(t));
                    package.StartReg +=  $"{key}({region.Min()},{region.Max()});";
                }
                msgLength+= 2 + itemNameLength+4+2;
            }
            // Adds the package still being filled, trimming its trailing ';' like the packages
            // closed inside the loop.
            if(result.LastOrDefault()!=package)
            {
                package.StartReg = package.StartReg.Trim(';');
                result.Add(package);
            }
            return result;
        }
        #endregion
    }
}
