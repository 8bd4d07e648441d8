/*
 * Gives device protocols a shared base that turns register names into batched device reads, keeps
 * the listened registers current, and converts values for writing. Annotations loaded from XML
 * fill RegAnnotations and VariableInfos, so a variable alias can stand in for a register name
 * wherever names are resolved into areas through the lazily built RegAreasDic lookup. OnBeforeScan
 * must run before OnScan: it builds ListenReg, groups it into ListenRanges packages through
 * GetRegsRange, and OnScan then reads each package through ReadNReg and copies the results into
 * the listened registers with UpdatePackage. ReadMulReg uses the same grouping and update path for
 * one-off reads, and the GetWriteByte overloads turn text or objects into the per-register values
 * that subclasses send through SendCmd.
 */
using SCADA.Comm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using static System.Net.Mime.MediaTypeNames;
namespace SCADA.Drive
{
    /// <summary>
    /// 此类为协议类。每种协议都需要继承自此类。此类以及此类的继承类都不可要求构造器参数，即：都必须是无参的构造方法。
    /// </summary>
    [DisplayColumn("TargetDevice")]
    public abstract class BaseProtocol : RealDevcie
    {
        /// <summary>
        /// 读取指定位址的一段数据，一般用于实现读取指定长度的数据
        /// </summary>
        /// <param name="regNameRange">区域名数据</param>
        /// <returns></returns>
        public abstract Dictionary<string, RegInfo> ReadNReg(string regNameRange);
        /// <summary>
        /// 封装基础读写操作方法，方便ModbusTCP、ModbusRTU、MelsecMcNet公用核心代码
        /// </summary>
        /// <param name="cmd">命令</param>
        /// <returns></returns>
        protected abstract BaseMessage SendCmd(BaseCmd cmd);

        /// <summary>
        /// 由于受限于硬件，一次读取区域有限，这个变量记录不可分割的总包数量
        /// </summary>
        public int PackageCount => ListenRanges == null ? 1 : ListenRanges.Count;
        /// <summary>
        /// 心跳位切换计数，偶数时复位心跳位，奇数时置位心跳位
        /// </summary>
        int JumpIndex { get; set; }
        /// <summary>
        /// 设置注释
        /// </summary>
        /// <param name="node"></param>
        public void SetRegAnnotation(XElement node)
        {
            // A null node does nothing. Otherwise every Annotation element at any depth becomes
            // one RegAnnotation.
            if (node != null)
            {
                // ToList takes a snapshot of the matching elements before the dictionaries are
                // changed in the loop.
                foreach (var ele in node.Descendants("Annotation").ToList())
                {
                    // A missing attribute becomes an empty string. Scale defaults to 1 and Offset
                    // to 0 when the attribute is absent or empty, and double.Parse throws
                    // FormatException on non-numeric text, so one bad element stops the rest of
                    // the loop.
                    RegAnnotation regAnnotation = new RegAnnotation()
                    {
                        RegName = ele.Attribute("RegName") != null ? ele.Attribute("RegName").Value : "",
                        Annotation = ele.Attribute("Annotation") != null ? ele.Attribute("Annotation").Value : "",
                        Formula = ele.Attribute("Formula") != null ? ele.Attribute("Formula").Value : "",
                        Variable = ele.Attribute("Variable") != null ? ele.Attribute("Variable").Value : "",
                        Scale = (ele.Attribute("Scale") != null && ele.Attribute("Scale").Value.Length > 0) ? double.Parse(ele.Attribute("Scale").Value) : 1,
                        Offset = ele.Attribute("Offset") != null && ele.Attribute("Offset").Value.Length > 0 ? double.Parse(ele.Attribute("Offset").Value) : 0,
                        Unit = ele.Attribute("Unit") != null ? ele.Attribute("Unit").Value : "",
                    };
                    // When two annotations share a RegName, the first one wins and later ones are
                    // ignored for this map.
                    if (!this.RegAnnotations.ContainsKey(regAnnotation.RegName))
                    {
                        this.RegAnnotations.Add(regAnnotation.RegName, regAnnotation);
                    }
                    // VariableInfos maps an alias to its annotation. Annotations without a
                    // Variable attribute all use the key "", so only the first of them is stored
                    // under it.
                    if (!this.VariableInfos.ContainsKey(regAnnotation.Variable))
                    {
                        this.VariableInfos.Add(regAnnotation.Variable, regAnnotation);
                    }
                }
            }
        }
        /// <summary>
        /// 区域描述
        /// </summary>
        public string RangeDesc => string.Join("\r\n", RegAreas?.Select(t => t.AreaName + ":(" + t.AreaDescription));
        /// <summary>
        /// 监听寄存器
        /// </summary>
        Dictionary<string, RegInfo> realScanReg { get; set; } = new Dictionary<string, RegInfo>();
        /// <summary>
        /// 键是区域，值是区域绑定的读取寄存器
        /// </summary>
        Dictionary<RegArea, Dictionary<int, RegInfo>> ListeRegAreaGroup = new Dictionary<RegArea, Dictionary<int, RegInfo>>();
        /// <summary>
        /// Starts at construction time, so the first heartbeat write in OnScan happens only once
        /// more than 3 seconds have passed since the instance was created.
        /// </summary>
        DateTime lastJumpHeart { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// Groups RegAreas by AreaName, so one name can map to several areas, such as a bit view
        /// and a word view. It is built on first use in GetRegArea or GetRegAreas and reused
        /// afterwards.
        /// </summary>
        protected ILookup<string, RegArea> RegAreasDic;
        /// <summary>
        /// 无参构造器
        /// </summary>
        protected BaseProtocol() { }
        /// <summary>
        /// 通过通讯项对象和协议地址构造协议实例
        /// </summary>
        /// <param name="commWay"></param>
        /// <param name="address"></param>
        protected BaseProtocol(IComm commWay, int address) : this()
        {
            // Binds the communication object and the numeric station address that the subclass's
            // commands use.
            Comm = commWay;
            DeviceAddress = address;
        }

        /// <summary>
        /// 通过通讯项对象和协议地址构造协议实例。
        /// <para>此构造器不考虑传入地址格式，如果非数字，则强制解析为0。</para>
        /// </summary>
        /// <param name="commWay"></param>
        /// <param name="address"></param>
        protected BaseProtocol(IComm commWay, string address) : this()
        {
            Comm = commWay;
            // When parsing fails, devAddress keeps the default 0, so a non-numeric address gives
            // DeviceAddress 0 and no exception.
            int.TryParse(address, out int devAddress);
            DeviceAddress = devAddress;

        }

        /// <summary>
        /// 根据区域名获取区域信息
        /// </summary>
        /// <param name="regName">寄存器名</param>
        /// <returns>区域信息</returns>
        public override RegArea GetRegArea(string regName)
        {
            // A variable alias is first replaced by the register name it annotates. For example,
            // an annotation with Variable "Temp" and a RegName makes "Temp" resolve like that
            // RegName.
            if (VariableInfos.ContainsKey(regName))
            {
                regName = VariableInfos[regName].RegName;
            }
            // The lookup key is the area name that AreaParse gives for the register name, not the
            // full name.
            string areaName = AreaParse(regName);

            if (RegAreasDic == null)
            {
                // The lookup is built once from RegAreas, and later calls reuse it as it stands.
                RegAreasDic = RegAreas.ToLookup(t => t.AreaName, t => t);
            }

            if (RegAreasDic.Contains(areaName))
            {
                // When only one area has the name, it is returned whether or not the register name
                // contains a dot.
                if (RegAreasDic[areaName].Count() == 1)
                {
                    return RegAreasDic[areaName].FirstOrDefault();
                }
                else
                {
                    RegArea regArea = null;
                    // With several areas of one name, a dotted name such as "M10.3" selects the
                    // first Bit-typed area, and an undotted name selects the first non-Bit area.
                    if (regName.Contains('.'))
                    {
                        regArea = RegAreasDic[areaName].Where(t => t.RegDataType == RegDataType.Bit).FirstOrDefault();
                    }
                    else
                    {
                        regArea = RegAreasDic[areaName].Where(t => t.RegDataType != RegDataType.Bit).FirstOrDefault();
                    }
                    if (regArea != null)
                    {
                        return regArea;
                    }
                }
            }
            // Reached when the area name is unknown, or when no area of that name matches the dot
            // rule. Callers such as ReadBit and ReadNReg let this exception through.
            throw new NullReferenceException(string.Format("{0}  {1}:{2} 指定的区域不存在", this.GetType(), areaName, regName));
        }

        /// <summary>
        /// Unlike GetRegArea, this uses the (alias-resolved) name itself as the area key without
        /// AreaParse, and returns every area registered under it.
        /// </summary>
        internal virtual IEnumerable<RegArea> GetRegAreas(string regName)
        {
            if (VariableInfos.TryGetValue(regName, out RegAnnotation regAnnotation))
            {
                regName = regAnnotation.RegName;
            }
            if (RegAreasDic == null)
            {
                RegAreasDic = RegAreas.ToLookup(t => t.AreaName, t => t);
            }

            // Fails when the name has no entries, or when its first entry is null.
            if (RegAreasDic.Contains(regName) && RegAreasDic[regName].FirstOrDefault() != null)
            {
                return RegAreasDic[regName];
            }
            throw new NullReferenceException(string.Format("{0}  {1} 指定的区域不存在", this.GetType(), regName));
        }
        /// <summary>
        /// 根据位址范围表达式,进行读取指定的地址数据
        /// </summary>
        /// <param name="regNames">位址范围表达式</param>
        /// <returns>位址和数据</returns>
        public virtual  Dictionary<string, RegInfo> ReadMulReg(string regNames)
        {
            // RegGroupSplit turns the range expression into individual names, and the enumerable
            // overload below does the read.
            return ReadMulReg(RegGroupSplit(regNames));
        }
        /// <summary>
        /// 读取指定的范围数据
        /// </summary>
        /// <param name="regNames"></param>
        /// <returns></returns>
        public virtual Dictionary<string, RegInfo> ReadMulReg(IEnumerable<string> regNames)
        {
            // Keyed by register name, so registers named more than once across the inputs collapse
            // into one entry, and the last one wins.
            Dictionary<string, RegInfo> readRegDic = new Dictionary<string, RegInfo>();

            foreach (String regName in regNames)
            {
                // Null or empty names are skipped instead of causing an error.
                if (!string.IsNullOrEmpty(regName))
                {
                    foreach (var item in GetRegisters(regName))
                    {
                        readRegDic[item.Key] = item.Value;
                    }
                }
            }

            // Groups the requested registers into contiguous packages, so each package can be read
            // with a single ReadNReg call.
            List<ListenPackage> lpgs = GetRegsRange(readRegDic);

            Dictionary<string, RegInfo> tmpReadReg = new Dictionary<string, RegInfo>();
            foreach (var item in lpgs)
            {
                // Reads ReadLength consecutive addresses starting at the package's StartReg.
                Dictionary<string, RegInfo> regInfos = ReadNReg(item.StartReg, item.ReadLength);
                // A short or missing answer marks that package's registers Bad and makes the whole
                // call return null. Packages already handled in earlier iterations have been
                // updated in place.
                if (regInfos == null || regInfos.Count < item.ReadLength)
                {
                    item.Regs.ForEach(t => t.State = RegState.Bad);
                    return null;
                }
                else
                {
                    // Copies the freshly read values into the package's RegInfo objects, so any
                    // holder of those objects sees the new data.
                    UpdatePackage(item, regInfos);
                }
            }
            // Only Regs entries are returned. A requested child register, such as a bit inside a
            // word, appears through its parent entry, while the child object itself was updated in
            // UpdatePackage.
            lpgs.ForEach(t =>
            {
                t.Regs.ForEach(p => tmpReadReg.Add(p.RegName, p));
            });

            return tmpReadReg;
        }

        /// <summary>
        /// 更新监听数据包
        /// </summary>
        /// <param name="item"></param>
        /// <param name="regInfos"></param>
        void UpdatePackage(ListenPackage item, Dictionary<string, RegInfo> regInfos)
        {
            // Parent-level and child registers are handled in one pass, and each finds its source
            // value by its parent register's name.
            List<List<RegInfo>> allRegs = new List<List<RegInfo>>();
            allRegs.Add(item.Regs);
            allRegs.Add(item.ChildRegs);
            // One timestamp is shared by every register updated in this call.
            DateTime upData = DateTime.Now;
            foreach (List<RegInfo> regInfoList in allRegs)
            {
                if (regInfoList != null && regInfoList.Count > 0)
                {
                    foreach (var reg in regInfoList)
                    {
                        // Registers whose parent name is missing from the read results are left
                        // unchanged.
                        if (regInfos.TryGetValue(reg.ParentReg.RegName, out RegInfo prtReg))
                        {
                            // A child bit takes bit (Address % parent bit width) of the parent's
                            // value. For example, if RegDataType's value for the parent area is 16
                            // and the address is 35, then 35 % 16 = 3, and a parent value of 8
                            // yields 1.
                            if (reg.ParentReg.RegName != reg.RegName && reg.RegArea.RegDataType == RegDataType.Bit)
                            {
                                RegInfo tmpBitReg = new RegInfo(reg.Protocol, reg.RegName, reg.RegArea, reg.Address) { Value = (prtReg.Value >> (reg.Address % (int)reg.RegArea.ParentRegArea.RegDataType)) & 0x0001, LastUpdateTime = upData };
                                // Copies into the existing object instead of replacing it, so
                                // references held elsewhere stay valid.
                                UpdateReg(tmpBitReg, reg);
                            }
                            else
                            {
                                // For non-bit registers, the read entry of the same address is the
                                // source.
                                RegInfo oldReg = prtReg;//监听值
                                if (reg.Comment.ViewType == RegViewType.String)
                                {
                                    // Positional access below assumes the values enumerate in
                                    // address order, so following registers of a multi-register
                                    // string sit at increasing indexes.
                                    List<RegInfo> allvarRegs = regInfos.Values.ToList();
                                    int oldRegIndex = allvarRegs.IndexOf(oldReg);
                                    // The multi-register path is chosen when the string's bits
                                    // exceed one address. For example, StringLength 10 bytes gives
                                    // 80 bits, which is more than a 16-bit address width.
                                    if ((reg.Comment.StringLength * 8) > (int)reg.RegArea.AddressWidth)
                                    {
                                        //字符串处理
                                        if (this is Siemens.S7Comm.S7_1200 && reg.RegArea.AreaName == "DTL")
                                        {
                                            // Joins the raw bytes of 12 consecutive entries
                                            // starting at this register. At least 12 entries must
                                            // follow oldRegIndex, or the indexing throws.
                                            var orgDatas = new List<byte>();
                                            for (int i = 0; i < 12; i++)
                                            {
                                                orgDatas.AddRange(allvarRegs[oldRegIndex + i].OriginalBytes);
                                            }
                                            // Year comes from the first two bytes taken high byte
                                            // first, then month, day, hour, minute and second from
                                            // single bytes, with byte 4 skipped. Bytes 8 to 11 are
                                            // reversed, read as a UInt32 and divided by one
                                            // million to give the millisecond argument.
                                            // Out-of-range parts make the DateTime constructor
                                            // throw.
                                            DateTime dateTime= new DateTime((orgDatas[0] << 8) + orgDatas[1], (int)orgDatas[2], (int)orgDatas[3], (int)orgDatas[5], (int)orgDatas[6], (int)orgDatas[7]
                                                ,(int)(BitConverter.ToUInt32(orgDatas.Skip(8).Reverse().ToArray(),0) / 1000000));
                                            reg.StringValue = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                        }
                                        else
                                        {
                                            // Bytes per address of the package's area and the
                                            // number of addresses the string covers. For example,
                                            // StringLength 10 with 2-byte addresses gives
                                            // Ceiling(5.0) = 5.
                                            int width = (int)item.RegArea.AddressWidth / 8;
                                            double addRegIndex = Math.Ceiling(reg.Comment.StringLength.Value * 1.0 / width);
                                            // For this protocol subtype, the entry right after the
                                            // register holds the count of entries to decode, and
                                            // the text starts one entry after that count.
                                            if (this is Siemens.S7Comm.S7_1200)
                                            {
                                                oldRegIndex += 1;
                                                addRegIndex = allvarRegs[oldRegIndex].Value.Value;
                                                oldRegIndex += 1;
                                            }
                                            List<byte> bytes = new List<byte>();
                                            // Math.Min stops at the end of the read results. For
                                            // example, if 5 entries are wanted but only 3 remain
                                            // after oldRegIndex, 3 are decoded.
                                            for (int i = 0; i < Math.Min(addRegIndex, allvarRegs.Count - oldRegIndex); i++)
                                            {
                                                var value = allvarRegs[oldRegIndex + i].OriginalBytes.ToList();
                                                // ByteSequence 0 keeps the area's order. Any other
                                                // value that differs from the area's TowByteSeq
                                                // reverses the bytes of each register.
                                                if (reg.Comment.ByteSequence != 0 && reg.Comment.ByteSequence != (int)reg.RegArea.TowByteSeq)
                                                {
                                                    value.Reverse();
                                                }

                                                // Low byte first, as ReadString reads and WriteObject writes.
                                                bytes.AddRange(value);
                                            }
                                            // The decoded text has NUL characters trimmed from
                                            // both ends, which removes the zero padding of a
                                            // fixed-length string.
                                            if (reg.GetEncoding() == Encoding.Unicode)
                                            {
                                                reg.StringValue = reg.GetEncoding().GetString(bytes.ToArray())?.Trim('\0');
                                            }
                                            else
                                            {
                                                reg.StringValue = reg.GetEncoding().GetString(bytes.ToArray())?.Trim('\0');
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A string that fits in one address takes the parent's
                                        // ASCII flag and decodes its raw bytes directly, without
                                        // NUL trimming.
                                        reg.ASCII = oldReg.ASCII;
                                        reg.StringValue = reg.GetEncoding().GetString(oldReg.OriginalBytes);
                                    }
                                }
                                // The read entry gets this call's timestamp before it is copied
                                // into the register.
                                oldReg.LastUpdateTime = upData;
                                UpdateReg(oldReg, reg);
                            }
                        }
                    }
                }

            }


        }

        /// <summary>
        /// 批量读操作
        /// </summary>
        /// <param name="regNames"></param>
        /// <returns></returns>
        public override Dictionary<string, RegInfo> ReadMulReg(params string[] regNames)
        {
            // Forwards the params array to the enumerable overload, so both paths share the same
            // grouping and failure rules.
            return ReadMulReg(regNames.ToList());
        }

        /// <summary>
        /// 更新原始寄存器
        /// </summary>
        /// <param name="src">源</param>
        /// <param name="dts">更新到的目标</param>
        /// <returns></returns>
        protected void UpdateReg(RegInfo src, RegInfo dts)
        {

            // The target keeps its identity and receives the source's state through RegInfo.Copy.
            dts.Copy(src);
        }
        /// <summary>
        /// 获取寄存器所在的范围
        /// </summary>
        /// <returns></returns>
        protected override List<ListenPackage> GetRegsRange(Dictionary<string, RegInfo> regs)
        {

            // Registers are grouped by parent area and Extend. The anonymous key compares both
            // members by value, so only registers with equal Extend share a package.
            var lookups = regs.Values.ToLookup(t => new { t.RegArea.ParentRegArea, t.Extend });
            List<ListenPackage> listnRegsGroup = new List<ListenPackage>();
            foreach (var item in lookups)
            {
                // Sorting by parent address lets each register either extend the current package
                // or open a new one.
                List<RegInfo> list = item.OrderBy(t => t.ParentReg.Address).ToList();
                foreach (RegInfo reg in list)
                {
                    // Addresses beyond the first that an 8-byte value would span. For a bit parent
                    // area it is 0. If RegDataType's value is 16 it is 64/16 - 1 = 3, and if it is
                    // 32 it is 1.
                    int exRegWidth = reg.ParentReg.RegArea.RegDataType == RegDataType.Bit ? 0 : 64 / (int)reg.ParentReg.RegArea.RegDataType - 1;
                    if (reg.ParentReg.Comment.ViewType == RegViewType.String)
                    {
                        // A string reserves StringLength divided by the bytes per address. For
                        // example, 10 bytes over 2-byte addresses reserve 5.
                        exRegWidth = reg.Comment.StringLength.Value / ((int)reg.ParentReg.RegArea.AddressWidth / 8);
                    }

                    // OnceReadCnt caps how far a package may span, and a third of it caps the gap
                    // between neighbours. For example, OnceReadCnt 120 allows gaps of up to 40
                    // addresses.
                    int maxLength = reg.RegArea.ParentRegArea.OnceReadCnt;
                    int maxSpaceLength = reg.RegArea.ParentRegArea.OnceReadCnt / 3;
                    // A register joins the first package that has the same parent area and Extend
                    // (both null or equal), whose first register lies less than maxLength -
                    // exRegWidth before it, and whose last register lies at most maxSpaceLength
                    // before it. With 120, 3 and a first register at 100, address 220 fails
                    // because 120 is not less than 117.
                    ListenPackage anyLpg = listnRegsGroup.Where(t => t.RegArea == reg.RegArea.ParentRegArea && (t.Regs.First().Extend == null && reg.Extend == null || t.Regs.First().Extend?.Equals(reg.Extend) == true)
                                    && reg.ParentReg.Address - t.Regs.First().ParentReg.Address < maxLength - exRegWidth
                                    && reg.ParentReg.Address - t.Regs.Last().ParentReg.Address <= maxSpaceLength).FirstOrDefault();

                    if (anyLpg == null)
                    {
                        // The new package starts at this register's parent, so child registers are
                        // read through the address of their parent.
                        anyLpg = new ListenPackage() { StartReg = reg.ParentReg.RegName, RegArea = reg.RegArea.ParentRegArea, ContinuousNG = 0, Regs = new List<RegInfo>(), ChildRegs = new List<RegInfo>() };
                        listnRegsGroup.Add(anyLpg);
                    }
                    // A register of the parent area itself goes into Regs. A child goes into
                    // ChildRegs, and its parent is added to Regs once, so the parent word is read
                    // only once for all its bits.
                    if (reg.RegArea.AreaName == reg.RegArea.ParentRegArea.AreaName)
                    {
                        anyLpg.Regs.Add(reg);
                    }
                    else
                    {
                        if (!anyLpg.Regs.Exists(t => t.RegName == reg.ParentReg.RegName))
                        {
                            anyLpg.Regs.Add(reg.ParentReg);
                        }
                        anyLpg.ChildRegs.Add(reg);
                    }
                    // ReadLength runs from the first Regs address to the last one, plus the
                    // address count of the last register's view type. For example, a Float on
                    // 2-byte addresses counts 4/2 = 2, so a package from 100 to 110 reads 12.
                    var src = anyLpg.Regs.Last();
                    var Length = 1;
                    if (src.ParentReg.Comment.ViewType == RegViewType.String)
                    {
                        Length = src.Comment.StringLength.Value / ((int)src.ParentReg.RegArea.AddressWidth / 8);
                    }
                    else if (src.ParentReg.Comment.ViewType == RegViewType.Double || src.Comment.ViewType == RegViewType.Long || src.Comment.ViewType == RegViewType.ULong)
                    {
                        Length = 8 / ((int)src.ParentReg.RegArea.AddressWidth / 8);
                    }
                    else if (src.ParentReg.Comment.ViewType == RegViewType.Float || src.Comment.ViewType == RegViewType.Int32 || src.Comment.ViewType == RegViewType.UInt32)
                    {
                        Length = 4 / ((int)src.ParentReg.RegArea.AddressWidth / 8);
                    }
                    else if (src.ParentReg.Comment.ViewType == RegViewType.Short || src.Comment.ViewType == RegViewType.UShort)
                    {
                        Length = 2 / ((int)src.ParentReg.RegArea.AddressWidth / 8);
                    }
                    anyLpg.ReadLength = anyLpg.Regs.Last().ParentReg.Address + Length - anyLpg.Regs.First().ParentReg.Address;

                }
                //补足备选寄存器读取
                foreach (ListenPackage package in listnRegsGroup.Where(t => t.RegArea == item.Key.ParentRegArea && Equals(t.Regs.First().Extend, item.Key.Extend)))
                {
                    // Second pass over this group's packages: the last register of each package
                    // may need extra trailing addresses.
                    RegInfo src = package.Regs.Last();
                    // Same span rule as the first pass, but based on the register's own parent
                    // area type.
                    int exRegWidth = src.ParentReg.RegArea.RegDataType == RegDataType.Bit ? 0 : 64 / (int)src.RegArea.ParentRegArea.RegDataType - 1;
                    if (src.Comment.ViewType == RegViewType.String)
                    {
                        exRegWidth = src.Comment.StringLength.Value / ((int)src.ParentReg.RegArea.AddressWidth / 8);
                    }
                    // When the group's last address lies within exRegWidth of this package's last
                    // register, the package grows by the view type's bit size divided by the
                    // address width, minus 1. For example, an Int32 on 16-bit addresses adds 32/16
                    // - 1 = 1.
                    if (list.Last().ParentReg.Address - src.ParentReg.Address < exRegWidth)
                    {
                        int length = 1;
                        if (src.Comment.ViewType == RegViewType.Short || src.Comment.ViewType == RegViewType.UShort)
                        {
                            length = 16;
                        }
                        else if (src.Comment.ViewType == RegViewType.Int32 || src.Comment.ViewType == RegViewType.UInt32 || src.Comment.ViewType == RegViewType.Float)
                        {
                            length = 32;
                        }
                        else if (src.Comment.ViewType == RegViewType.Long || src.Comment.ViewType == RegViewType.ULong || src.Comment.ViewType == RegViewType.Double)
                        {
                            length = 64;
                        }
                        // Views not listed above keep length 1 and add nothing.
                        if (length != 1)
                        {
                            package.ReadLength += (length / (int)src.RegArea.AddressWidth) - 1;
                        }
                    }
                    else
                    {
                        // Otherwise the package grows by the distance to the group's last address,
                        // capped at exRegWidth, or for strings at the number of addresses the
                        // string needs.
                        if (src.Comment.ViewType == RegViewType.String)
                        {
                            package.ReadLength += Math.Min(list.Last().Address - package.Regs.Last().Address, (int)Math.Ceiling(src.Comment.StringLength.Value * 1.0 / exRegWidth));
                        }
                        else
                        {
                            package.ReadLength += Math.Min(list.Last().Address - package.Regs.Last().Address, exRegWidth);
                        }
                    }
                }
            }
            // Packages come back in the order they were created, with parent-area groups in lookup
            // order and addresses ascending within each group.
            return listnRegsGroup;
        }

        /// <summary>
        /// 提前解析区域名称
        /// </summary>
        /// <param name="regNames"></param>
        public override bool OnBeforeScan(List<string> regNames)
        {
            // Collects every name to keep listening: each expanded register name and its
            // annotation variable, if it has one.
            var allRegNames = new Dictionary<string, string>();
            //新增监听寄存器
            foreach (string regAddr in regNames)
            {
                if (!string.IsNullOrEmpty(regAddr))
                {
                    foreach (var regInfo in GetRegisters(regAddr))
                    {
                        // Each expanded register is added to ListenReg under its key before
                        // pruning decides what stays.
                        AddVarToListenReg(regInfo.Key, regInfo.Value);
                        allRegNames[regInfo.Value.RegName] = regInfo.Value.RegName;
                        if (regInfo.Value.Comment.Variable != null)
                        {
                            allRegNames[regInfo.Value.Comment.Variable] = regInfo.Value.Comment.Variable;
                        }
                    }
                }
            }

            // Adds each variable alias as a second ListenReg key pointing to the same RegInfo,
            // provided its register is already listened.
            foreach (var varReg in VariableInfos)
            {
                if (!ListenReg.ContainsKey(varReg.Key) && ListenReg.TryGetValue(varReg.Value.RegName, out RegInfo reg))
                {
                    ListenReg.Add(varReg.Key, reg);
                }
            }

            // ToList takes a snapshot first, because RemoveListenReg changes ListenReg while the
            // stale entries are visited. Any key, name or alias, that was not requested in this
            // call is removed.
            foreach (var item in ListenReg.Where(x => !allRegNames.ContainsKey(x.Key)).ToList())
            {
                RemoveListenReg(item.Key);
            }

            // Only entries keyed by their own RegName are grouped, so alias keys do not add the
            // same register to a package twice.
            ListenRanges = GetRegsRange(ListenReg.Where(t => t.Key == t.Value.RegName).ToDictionary(t => t.Key, t => t.Value));
            // PackageCount is derived from ListenRanges, so bindings are told to refresh after the
            // packages are rebuilt.
            OnPropertyChanged("PackageCount");
            // Groups registers by area and address. Alias entries share the RegInfo of their
            // register, and only the first entry per address is kept below.
            ILookup<RegArea, KeyValuePair<int, RegInfo>> regs = ListenReg.Values.ToLookup(t => t.RegArea, t => new KeyValuePair<int, RegInfo>(t.Address, t));
            // Clearing first means each call replaces the previous grouping instead of adding to
            // it.
            ListeRegAreaGroup.Clear();
            foreach (var group in regs)
            {
                Dictionary<int, RegInfo> keyValues = new Dictionary<int, RegInfo>();
                foreach (var item in group)
                {
                    if (!keyValues.ContainsKey(item.Key))
                    {
                        keyValues.Add(item.Key, item.Value);
                    }
                }

                ListeRegAreaGroup.Add(group.Key, keyValues);
            }

            // Returns true whenever the preparation completes. Failures surface as exceptions, for
            // example from GetRegisters.
            return true;
        }

        /// <summary>
        /// 给定变量表达式时监听范围
        /// </summary>
        protected List<ListenPackage> ListenRanges { get; set; }
        /// <summary>
        /// 逐块读取
        /// </summary>
        /// <returns>是否全部读取成功</returns>
        protected override bool OnScan()
        {
            // A null Comm also takes this branch, because the null-conditional access gives null,
            // which is not Good. No package is read in this branch, and ListenRanges must already
            // be set by OnBeforeScan.
            if (this.Comm?.State != CommWayState.Good)
            {
                ReadNGCnt += 1;
                foreach (var package in ListenRanges)
                {
                    package.ContinuousNG += 1;
                    // The comparison uses equality, so registers are marked Bad exactly on the
                    // failure that reaches ReadNGCntOut. For example, with a limit of 10 this
                    // happens on the 10th consecutive failure.
                    if (package.ContinuousNG == this.ReadNGCntOut)
                    {
                        package.Regs.ForEach(t =>
                        {
                            if (ListenReg.TryGetValue(t.RegName, out var reg))
                            {
                                reg.State = RegState.Bad;
                            }
                        });
                    }
                    else if (package.ContinuousNG == 0)
                    {
                        package.Regs.ForEach(t =>
                        {
                            if (ListenReg.TryGetValue(t.RegName, out var reg))
                            {
                                reg.State = RegState.Good;
                            }
                        });
                    }
                }
                // A scan without a usable connection always reports failure.
                return false;
            }
            else
            {
                foreach (var package in ListenRanges)
                {
                    bool isGood = false;
                    // Each package's read time goes into ScanPeriod in the finally block, even
                    // when the read throws.
                    Stopwatch timCost = new Stopwatch();
                    timCost.Start();
                    package.LastScanTime = DateTime.Now;
                    try
                    {
                        // A package without StartReg is not read, and isGood stays false for it.
                        if (!string.IsNullOrEmpty(package.StartReg))
                        {
                            Dictionary<string, RegInfo> regInfos = ReadNReg(package.StartReg, package.ReadLength);
                            // When scanning stops or the connection is disposed during the read,
                            // the scan returns true at once and leaves the remaining packages
                            // untouched.
                            if (!IsBeginScan || this.Comm.IsDisposed == true)
                            {
                                return true;
                            }
                            else if (regInfos == null || regInfos.Count <= 0)
                            {
                                // This path increments ReadNGCnt only while it is below 20.
                                if (ReadNGCnt < 20)
                                {
                                    ReadNGCnt += 1;
                                }
                                package.ContinuousNG += 1;
                            }
                            else
                            {
                                ReadCount += 1;
                                isGood = true;
                                // A ReadNGCntOut of 0 is replaced by 10 on the first good read, so
                                // later failure counting has a threshold to reach.
                                if (ReadNGCntOut == 0)
                                {
                                    ReadNGCntOut = 10;
                                }
                                package.ContinuousNG = 0;
                                ReadNGCnt = 0;
                                // This is a reference comparison. Only a different dictionary
                                // instance triggers UpdatePackage, and returning the same instance
                                // counts as unchanged data and only refreshes the timestamps.
                                if (regInfos != package.LastDataDic)
                                {
                                    UpdatePackage(package, regInfos);
                                    package.LastDataDic = regInfos;
                                }
                                else//值未变
                                {
                                    foreach (var reg in package.Regs)
                                    {
                                        reg.LastUpdateTime = DateTime.Now;
                                    }
                                    foreach (var reg in package.ChildRegs)
                                    {
                                        reg.LastUpdateTime = DateTime.Now;
                                    }
                                }
                            }
                        }
                        // After a failed read, a package whose failure count has just reached
                        // ReadNGCntOut marks its own Regs Bad.
                        if (package.ContinuousNG == this.ReadNGCntOut)
                        {
                            package.Regs.ForEach(t =>
                            {
                                t.State = RegState.Bad;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is logged and stored on the package, and the package's
                        // registers found in ListenReg are marked Bad. The loop then continues
                        // with the next package.
                        ScadaExtersion.PrintDebugLine(package.PackageName + " 获取数据时发生错误,错误信息是\r\n " + ex.ToString());
                        package.ErrorMsg = ex.ToString();
                        package.Regs.ForEach(t =>
                        {
                            if (ListenReg.TryGetValue(t.RegName, out var reg))
                            {
                                reg.State = RegState.Bad;
                            }
                        });
                    }
                    finally
                    {
                        timCost.Stop();
                        package.ScanPeriod = (int)timCost.ElapsedMilliseconds;
                    }
                    package.IsGood = (isGood);
                    // Checked after every package, so stopping the scan also ends the loop between
                    // packages.
                    if (!IsBeginScan || this.Comm.IsDisposed == true)
                    {
                        return true;
                    }
                    else if (this.Comm.ConnectState != ConnectStates.Connected)
                    {
                        Thread.Sleep(PollRate);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(HeartHeatRegName))
                {
                    // Every more than 3 seconds the heartbeat bit alternates: JumpIndex 0 resets
                    // it, 1 sets it, 2 resets it, and so on.
                    if ((DateTime.UtcNow - lastJumpHeart).TotalSeconds > 3)//3秒切换一次写
                    {
                        lastJumpHeart = DateTime.UtcNow;
                        ExecuteResult<bool> result;
                        if (JumpIndex % 2 == 0)
                        {
                            result = ResetBit(HeartHeatRegName);
                        }
                        else
                        {
                            result = SetBit(HeartHeatRegName);
                        }
                        JumpIndex++;
                        // A failed heartbeat write counts as a read failure through ReadNGCnt but
                        // does not change the return value.
                        if (!result)
                        {
                            ReadNGCnt++;
                        }
                    }
                }

                // The scan succeeds only if every package, including ones skipped in this pass,
                // reports IsGood.
                return !ListenRanges.Exists(t => !t.IsGood);
            }

        }

        protected ExecuteResult<bool> SendWriteCmd(BaseCmd cmd)
        {
            // Sends through the subclass's transport. Only a null ErrorMsg counts as success, so
            // an empty message is reported as a failure carrying that message.
            var msg = SendCmd(cmd);
            if (msg.ErrorMsg == null)
            {
                return true;
            }
            return new ExecuteResult<bool>() { IsSucceed = false, ReturnValue = false, ErrorMessage = msg.ErrorMsg };
        }
        /// <summary>
        /// 进行单位读操作
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <returns>读取的值</returns>
        public ExecuteResult<bool?> ReadBit(string regName)
        {
            // Throws when the name does not resolve to an area, because GetRegArea throws.
            RegArea area = GetRegArea(regName);
            // Only areas with a bit address layout accept bit reads. Others get a failed result
            // naming the area.
            if (area.AddressWidth != AddressWidth.AddressLayoutBit)
            {
                return new ExecuteResult<bool?>() { IsSucceed = false, ErrorMessage = area.AreaName + "区,不支持位读" };
            }
            ExecuteResult<int?> ret = ReadReg(regName);

            return ret == 1;
        }

        public Task<ExecuteResult<bool?>> AsyncReadBit(string regName)
        {
            // Runs the synchronous ReadBit as a task, so its exceptions surface on the returned
            // task.
            return Task.Factory.StartNew(new Func<ExecuteResult<bool?>>(() => ReadBit(regName)));
        }

        public Task<ExecuteResult<int?>> AsyncReadReg(string regName)
        {
            // Runs the synchronous ReadReg as a task, so its exceptions surface on the returned
            // task.
            return Task.Factory.StartNew(new Func<ExecuteResult<int?>>(() => ReadReg(regName)));
        }

        protected BaseCmd GetBufferCmd(string cmdKey)
        {
            // Returns the cached command for the key, or null when none is stored.
            if (CmdBuffer.TryGetValue(cmdKey, out BaseCmd cmd))
            {
                return cmd;
            }
            return null;
        }

        public Task<ExecuteResult<Dictionary<string, RegInfo>>> AsyncReadMulReg(string regNameRange)
        {
            // Only ReturnValue is set, so a failed package read shows up as a null ReturnValue.
            return Task.Factory.StartNew(new Func<ExecuteResult<Dictionary<string, RegInfo>>>(() => new ExecuteResult<Dictionary<string, RegInfo>>() { ReturnValue = ReadMulReg(regNameRange) }));

        }

        /// <summary>
        /// 读取多个字
        /// </summary>
        /// <param name="regName">起始寄存器</param>
        /// <param name="length">长度</param>
        /// <returns>包含每个位址对应的数据</returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // The range name is cached per start name and length pair. For example, a start
            // address of 100 with length 10 is cached under "<name>_10" as a range from 100 to 109
            // in the area's address format.
            string lenName = $"{regName}_{length}";
            if (!RegLenRegRangeName.TryGetValue(lenName, out var regRangeName))
            {
                // The area decides how addresses are parsed and formatted through AddressType.
                RegArea area = GetRegArea(TagExtersion.AreaParse(regName));
                regRangeName = regName + "~" + TagExtersion.IntToAddr(TagExtersion.AddrParse(regName, area.AddressType) + length - 1, area.AddressType);
                RegLenRegRangeName.TryAdd(lenName, regRangeName);
            }
            // The abstract range overload does the device-specific read.
            return ReadNReg(regRangeName);
        }
        /// <summary>
        /// 读字符串
        /// </summary>
        /// <param name="regName">位址</param>
        /// <param name="length">要读长度</param>
        /// <param name="encoding">编码(默认UTF-8)</param>
        /// <returns>读取的值</returns>
        public ExecuteResult<string> ReadString(string regName, int length, Encoding encoding = null)
        {
            // An empty expansion means the name could not be parsed, which gets the format error
            // at the end.
            var regInfos = GetRegisters(regName);
            if (regInfos.Count > 0)
            {
                var infos = regInfos.FirstOrDefault();
                // Bit areas cannot hold strings, so they fail before any read.
                if (infos.Value.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    return new ExecuteResult<string>() { IsSucceed = false, ErrorMessage = regName + " 是位寄存器不支持字符串读取" };
                }

                var regInfo = regInfos.First();
                // Bytes per register from the area's data type, and the registers needed. For
                // example, 5 characters over 2-byte registers need Ceiling(2.5) = 3.
                int width = (int)regInfo.Value.RegArea.RegDataType / 8;
                int readRangeLength = (int)Math.Ceiling(length * 1.0 / (width));
                var datas = ReadNReg(regName, readRangeLength);
                List<byte> byts = new List<byte>();
                if (datas?.Count > 0)
                {
                    foreach (var reg in datas.Values)
                    {
                        // Takes the first width bytes of each register's value in BitConverter's
                        // machine byte order. A null Value makes the .Value access throw.
                        byts.AddRange(BitConverter.GetBytes(reg.Value.Value).Take(width));
                    }
                    if (encoding == null)
                    {
                        // Decodes exactly length bytes, UTF-8 by default, so the read must supply
                        // at least that many bytes or GetString throws.
                        return (ExecuteResult<string>)Encoding.UTF8.GetString(byts.ToArray(), 0, length);
                    }
                    else
                    {
                        return (ExecuteResult<string>)encoding.GetString(byts.ToArray(), 0, length);
                    }
                }
                else
                {
                    return new ExecuteResult<string>() { IsSucceed = false, ErrorMessage = regName + "读取时没有返回数据" };
                }
            }
            else
            {
                return new ExecuteResult<string>() { IsSucceed = false, ErrorMessage = regName + " 寄存器地址格式不正确" };
            }
        }

        /// <summary>
        /// 写字符串
        /// </summary>
        /// <param name="regName">变量地址</param>
        /// <param name="str">要写的字符串</param>
        /// <param name="encoding">编码</param>
        /// <returns>写字符串是否成功</returns>
        public ExecuteResult<bool> WriteReg(string regName, string str, Encoding encoding = null)
        {
            // Mirrors ReadString: an empty expansion is a format error and a bit area is refused.
            var regInfos = GetRegisters(regName);
            if (regInfos.Count > 0)
            {
                var info = regInfos.FirstOrDefault();
                if (info.Value.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    return new ExecuteResult<bool>() { IsSucceed = false, ErrorMessage = regName + " 是位寄存器不支持字符串写入" };
                }
                var regInfo = regInfos.First();
                // Uses the area's bytes per register, so the packing matches what ReadString takes
                // back.
                int width = (int)regInfo.Value.RegArea.RegDataType / 8;
                // The whole string is encoded once, then packed a register's width at a time, low
                // byte first, as ReadString unpacks it.
                byte[] bytes = (encoding ?? regInfo.Value.GetEncoding()).GetBytes(str);
                // Each chunk is zero-padded into 4 bytes and read as an int. For example, 3 bytes
                // b0 b1 b2 with width 2 give b0 + b1*256 and b2 on a little-endian machine.
                List<int> values = new List<int>();
                for (int index = 0; index < bytes.Length; index += width)
                {
                    byte[] word = new byte[4];
                    Array.Copy(bytes, index, word, 0, Math.Min(width, bytes.Length - index));
                    values.Add(BitConverter.ToInt32(word, 0));
                }
                // The int overload of WriteReg performs the actual write of the packed values.
                return WriteReg(regName, values.ToArray());
            }
            else
            {
                return new ExecuteResult<bool>() { IsSucceed = false, ErrorMessage = regName + " 寄存器地址格式不正确" };
            }

        }
        /// <summary>
        /// 进行异步写操作
        /// </summary>
        /// <param name="regName">寄存器</param>
        /// <param name="encoding">编码格式（用于解析string）</param>
        /// <param name="objs">写入的数据</param>
        /// <returns>执行结果，true表示成功，false表示失败</returns>
        public virtual Task<ExecuteResult<bool>> AsyncWriteObject(string regName, Encoding encoding, params object[] objs)
        {
            // Runs WriteObject as a task with the given encoding and objects.
            return Task.Factory.StartNew(() => WriteObject(regName, encoding, objs));
        }
        /// <summary>
        /// 获取写入的对象
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public override List<object> GetWriteByte(RegInfo reg, Encoding encoding, string writeStr)
        {
            // Turns the entered text into the typed value for the register's view type, reversing
            // the annotation's Scale and Offset first.
            var anno = reg.Comment;
            if (anno.ViewType == RegViewType.Default)
            {
                // Raw value = (value - Offset) / Scale, rounded half to even by Math.Round. For
                // example, "25.3" with Scale 0.1 and Offset 0 gives 253.
                double tmpw = Double.Parse(writeStr);
                double fw = (tmpw - anno.Offset.Value) / anno.Scale.Value;
                int w = (int)Math.Round(fw);
                if (reg.RegArea.RegDataType == RegDataType.Bit)
                {
                    // A bit area writes 1 for any nonzero result and 0 otherwise.
                    return new List<object>() { (byte)(w == 0 ? 0 : 1) };
                }
                else if (reg.RegArea.RegDataType == RegDataType.Byte)
                {
                    // The byte cast keeps the low 8 bits in the default unchecked context.
                    return new List<object>() { (byte)w };
                }
                else if (reg.RegArea.RegDataType == RegDataType.Word)
                {
                    // The value's 16-bit pattern is reinterpreted as unsigned, so -1 becomes
                    // 65535.
                    return new List<object>() { BitConverter.ToUInt16(BitConverter.GetBytes((short)w), 0) };
                }
                else if (reg.RegArea.RegDataType == RegDataType.DoubleWord)
                {
                    // The int's bit pattern is reinterpreted as unsigned, so -1 becomes
                    // 4294967295. Other data types fall through to the empty list at the end.
                    return new List<object>() { BitConverter.ToUInt32(BitConverter.GetBytes(w), 0) };
                }
            }
            else
            {
                int exRegWidth = 1;
                if (reg.RegArea != null)
                {
                    // Bytes per address, which the byte-swap helpers below receive. It stays 1
                    // when the register has no area.
                    exRegWidth = (int)reg.RegArea.AddressWidth / 8;
                }
                double tmpw = 0;
                if (RegViewType.String != anno.ViewType)
                {
                    // Float and Double keep fractions. Integer views are rounded, and text that is
                    // not a number throws FormatException.
                    if (double.TryParse(writeStr, out double tw))
                    {
                        if (anno.ViewType == RegViewType.Float || anno.ViewType == RegViewType.Double)
                        {
                            tmpw = (tw - anno.Offset.Value) / anno.Scale.Value;
                        }
                        else
                        {
                            tmpw = Math.Round((tw - anno.Offset.Value) / anno.Scale.Value);
                        }

                    }
                    else
                    {
                        throw new FormatException("写入的值不是数字,寄存器:" + reg.RegName);
                    }
                }
                switch (anno.ViewType)
                {
                    case RegViewType.Short:
                        short sw = 0;
                        // Bytes are reordered only for Modbus registers whose nonzero ByteSequence
                        // differs from the area's sequence for that size. All other cases cast
                        // directly.
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.TowByteSeq && reg.IsModbus)
                        {
                            sw = BitConverter.ToInt16(BitConverter.GetBytes((short)tmpw).TowByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            sw = (short)tmpw;
                        }
                        return new List<object>() { sw };
                    case RegViewType.UShort:
                        ushort usw = 0;
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.TowByteSeq && reg.IsModbus)
                        {
                            usw = BitConverter.ToUInt16(BitConverter.GetBytes((ushort)tmpw).TowByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            usw = (ushort)tmpw;
                        }
                        return new List<object>() { usw };
                    case RegViewType.Int32:
                        int iw = 0;
                        // Four-byte values compare against FourByteSeq and reorder through
                        // FourByteSwap.
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.FourByteSeq && reg.IsModbus)
                        {
                            iw = BitConverter.ToInt32(BitConverter.GetBytes((int)tmpw).FourByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            iw = (int)tmpw;
                        }
                        return new List<object>() { iw };
                    case RegViewType.UInt32:
                        uint uiw = 0;
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int?)reg.RegArea?.FourByteSeq && reg.IsModbus)
                        {
                            uiw = BitConverter.ToUInt32(BitConverter.GetBytes((uint)tmpw).FourByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            uiw = (uint)tmpw;
                        }
                        return new List<object>() { uiw };
                    case RegViewType.Float:
                        float fw = 0;
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.FourByteSeq && reg.IsModbus)
                        {
                            fw = BitConverter.ToSingle(BitConverter.GetBytes((float)tmpw).FourByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            fw = (float)tmpw;
                        }
                        return new List<object>() { fw };
                    case RegViewType.Long:
                        long lw = 0;
                        // Eight-byte values compare against OCTByteSeq and reorder through
                        // OCTByteSwap.
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.OCTByteSeq && reg.IsModbus)
                        {
                            lw = BitConverter.ToInt64(BitConverter.GetBytes((long)tmpw).OCTByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            lw = (long)tmpw;
                        }
                        return new List<object>() { lw };
                    case RegViewType.ULong:
                        ulong ulw = 0;
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.OCTByteSeq && reg.IsModbus)
                        {
                            ulw = BitConverter.ToUInt64(BitConverter.GetBytes((ulong)tmpw).OCTByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            ulw = (ulong)tmpw;
                        }
                        return new List<object>() { ulw };
                    case RegViewType.Double:
                        double dw = 0;
                        if (anno.ByteSequence != 0 && anno.ByteSequence != (int)reg.RegArea.OCTByteSeq && reg.IsModbus)
                        {
                            dw = BitConverter.ToDouble(BitConverter.GetBytes((double)tmpw).OCTByteSwap(exRegWidth), 0);
                        }
                        else
                        {
                            dw = (double)tmpw;
                        }

                        return new List<object>() { dw };
                    case RegViewType.String:
                        // The text is encoded and cut to StringLength bytes, then copied into a
                        // zero-filled buffer of StringLength bytes, or one register's width when
                        // StringLength is 1 or less. For example, two characters with StringLength
                        // 4 come back as the two characters followed by two NULs.
                        byte[] srcBytes = reg.GetEncoding().GetBytes(writeStr).Take(anno.StringLength.Value).ToArray();
                        byte[] bigBytes = new byte[anno.StringLength.Value <= 1 ? (int)reg.RegArea.RegDataType / 8 : anno.StringLength.Value];
                        Array.Copy(srcBytes, bigBytes, srcBytes.Length);
                        return new List<object>() { reg.GetEncoding().GetString(bigBytes) };
                }
            }
            // A view or data type not handled above produces no values.
            return new List<object>() { };
        }
        /// <summary>
        /// 获取写入的对象
        /// </summary>
        /// <param name="firstReg"></param>
        /// <returns></returns>
        public override List<int> GetWriteByte(RegInfo firstReg, Encoding encoding, object[] objs)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            // Bytes per register entry. Bit areas use a step of 1, so each byte becomes one entry.
            int step = (int)firstReg.RegArea.RegDataType / 8;
            if (firstReg.RegArea.RegDataType == RegDataType.Bit)
            {
                step = 1;
            }
            List<int> bufferList = new List<int>();
            foreach (var obj in objs)
            {
                if (obj is string)
                {
                    // Strings are packed in step-sized chunks, each zero-padded to 4 bytes and
                    // read as one int.
                    byte[] bytes = encoding.GetBytes((string)obj);
                    List<int> tmpInts = new List<int>();
                    for (int i = 0; i < bytes.Length; i += step)
                    {
                        byte[] tmp = new byte[4];
                        // Low byte first, as ReadString unpacks it.
                        Array.Copy(bytes, i, tmp, 0, Math.Min(step, bytes.Length - i));
                        tmpInts.Add(BitConverter.ToInt32(tmp, 0));
                    }
                    bufferList.AddRange(tmpInts);
                }
                else if (obj is bool)
                {
                    bool vs = (bool)obj;
                    // A bool is written as 1 or 0 in one entry.
                    bufferList.Add(vs == true ? 1 : 0);
                }
                else
                {
                    byte[] bytes = new byte[0];
                    if (obj is byte)
                    {
                        byte vs = (byte)obj;
                        bytes = new byte[] { vs };
                    }
                    else if (obj is sbyte)
                    {
                        sbyte vs = (sbyte)obj;
                        bytes = new byte[] { (byte)vs };
                    }
                    else if (obj is short)
                    {
                        short vs = (short)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is ushort)
                    {
                        ushort vs = (ushort)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is int)
                    {
                        int vs = (int)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is uint)
                    {
                        uint vs = (uint)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is long)
                    {
                        long vs = (long)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is ulong)
                    {
                        ulong vs = (ulong)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is float)
                    {
                        float vs = (float)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is double)
                    {
                        double vs = (double)obj;
                        bytes = BitConverter.GetBytes(vs);
                    }
                    else if (obj is IList vs)
                    {
                        foreach (var item in vs)
                        {
                            bufferList.AddRange(GetWriteByte(firstReg, encoding, new object[] { item }));
                        }
                    }
                    else
                    {
                        // Unsupported types throw. A null object also ends here, where GetType
                        // throws NullReferenceException.
                        throw new Exception($"不支持此类型数据{obj.GetType()}");
                    }

                    List<int> tmpInts = new List<int>();
                    // Splits the value's bytes into step-sized chunks, zero-padded to 4 bytes. For
                    // example, the int 65538 with step 2 gives bytes 2,0,1,0 on a little-endian
                    // machine and so entries 2 and 1.
                    for (int i = 0; i < bytes.Length; i += step)
                    {
                        var tmps = bytes.Skip(i).Take(step).ToList();
                        // In ASCII mode with 2-byte registers and BA order, each chunk's two bytes
                        // are swapped.
                        if (step == 2 && firstReg.RegArea.ASCIITowByteSeq == TowByteSeq.BA && CodeType == CodeType.ASCII)
                        {
                            tmps.Reverse();
                        }
                        for (int j = tmps.Count; j < 4; j++)
                        {
                            tmps.Add(0);
                        }
                        tmpInts.Add(BitConverter.ToInt32(tmps.ToArray(), 0));
                    }
                    // With ABCD order, the entries of this one value are reversed, so 2,1 from the
                    // example become 1,2 and the high-order register comes first.
                    if (firstReg.RegArea.FourByteSeq == FourByteSeq.ABCD)
                    {
                        tmpInts.Reverse();
                    }
                    bufferList.AddRange((tmpInts));
                }
            }
            return bufferList;

        }
        /// <summary>
        /// 进行协议特定的数据处理
        /// </summary>
        /// <param name="regRange"></param>
        /// <param name="regArea"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, RegInfo> LoadRegs(RegRange regRange, RegArea regArea, BaseMessage message)
        {
            // An empty dictionary is returned when the message carries an error.
            Dictionary<string, RegInfo> ret = new Dictionary<string, RegInfo>();

            if (string.IsNullOrEmpty(message.ErrorMsg))
            {
                if (regArea.RegDataType == RegDataType.Bit)
                {
                    // Bit data is taken to start at the address rounded down to a multiple of 16.
                    // For example, Min 35 gives 32, so Data[3] is address 35, and a range ending
                    // at 40 reads indexes 3 to 8.
                    int bitLayoutMinAddress = regRange.Min - regRange.Min % 16;//指定位区域的起始地址
                    // The upper bound also stops at the end of Data, so a short reply yields fewer
                    // entries.
                    for (int i = regRange.Min - bitLayoutMinAddress; i < Math.Min(message.Data.Count, regRange.Max - bitLayoutMinAddress + 1); i++)
                    {
                        int addr = bitLayoutMinAddress + i;
                        var regInfo = new RegInfo(this, TagExtersion.IntToAddr(addr, regArea), regArea, addr)
                        {
                            Value = message.Data[i],
                        };

                        ret.Add(regInfo.RegName, regInfo);
                    }
                }
                else
                {
                    // Word data maps Data[i] to address Min + i, up to RangeLength or the length
                    // of Data, whichever is smaller.
                    for (int i = 0; i < Math.Min(message.Data.Count, regRange.RangeLength); i++)
                    {
                        int addr = regRange.Min + i;
                        var regInfo = new RegInfo(this, RegNameFormat(regArea, addr), regArea, addr)
                        {
                            Value = message.Data[i],
                        };
                        // Short is filled only for data types ordered at or below Word. Int32 and
                        // Int64 are always taken at the same index, so those arrays must be at
                        // least as long as the entries created.
                        if (regArea.RegDataType <= RegDataType.Word)
                        {
                            regInfo.Short = message.Short[i];
                        }
                        regInfo.Int32 = message.Int32[i];
                        regInfo.Int64 = message.Int64[i];
                        ret.Add(regInfo.RegName, regInfo);
                    }
                }
            }
            return ret;
        }

    }
}
