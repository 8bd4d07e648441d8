/*
 * Driver for S7-1200/1500 PLCs over TCP that builds on the S7-200 SMART driver and swaps its V
 * areas for data-block areas: bits, bytes, words, double words, STRING and DTL. Register names
 * that start with "DB" are parsed here into S7CommCmd read or write commands. Other names go to
 * the base class. Commands are cached in CmdBuffer under a key of device id, direction and name,
 * and replies are decoded into RegInfo dictionaries. SetupComm does the handshake and PDU-size
 * negotiation before any DB read or write. A changed PDU size resizes per-read counts and sets
 * PDUIsUpdate, which the scan-completed handler uses to rebuild listen ranges and flush cached
 * commands. The multi-register write merges contiguous values and packs them into batches that fit
 * the PDU.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Siemens.S7Comm
{
    /// <summary>
    /// 此协议支持西门子S7-1200/1500 
    /// 以太网默认端口102
    /// </summary>
    [DisplayName("西门子S7-1200/1500")]
    [Description("此协议支持西门子S7-1200/1500  系列PLC 以太网默认端口102")]
    [Attr.Company("西门子(Siemens)")]
    [Attr.DefaultCommWay(typeof(Comm.TcpComm), Port = 102, CanShare = false)]
    public class S7_1200 : S7_200Smart
    {
        /// <summary>
        /// Set by SetupComm when the negotiated PDU size differs from the current one. Cleared by
        /// S7_1200_ScanCompleted once listen ranges are rebuilt, so the rebuild waits for the next
        /// scan-completed event.
        /// </summary>
        protected bool PDUIsUpdate { get; set; } = false;
        /// <summary>
        /// Turns the text address into an int with ParseAddress and hands it to the int
        /// constructor, which sets up all the areas.
        /// </summary>
        public S7_1200(Comm.IComm commWay, string address)
            : this(commWay, ParseAddress(address))
        {
        }

        /// <summary>
        /// 
        /// s7-1200 以太网设备 各区域支持地址范围详见《S7-200 SMART系统手册》 和 s7-1200运维手册
        /// 
        /// </summary>
        public S7_1200(Comm.IComm commWay, int address)
            : base(commWay, address)
        {
            TargetDevice = "S7-1200 Tcp";
            this.DeviceAddress = address;
            this.CodeType = CodeType.Bin;
            ScanCompleted += S7_1200_ScanCompleted;
            // Drops every inherited area whose name starts with V. The DB areas added below take
            // their place for block access.
            RegAreas = RegAreas.Where(t => !t.AreaName.StartsWith("V")).ToList();
            // Bit area addressed as DBn.DBXbyte.bit. Up to 1024 bits per read, across bytes 0 to
            // 5119.
            RegAreas.Add(new RegArea() { AreaName = "DBX", RegSample = "DB0.DBX0.0", AreaDescription = "DB块位", AddressType = AddressType.DEC, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = 1024, RegRanges = new List<RegRange> { new RegRange(0, 5119) } });
            // OnceReadCnt here comes from PDUSize as it stands at construction. SetupComm
            // recomputes it for DBB, DBW and DBD once the PLC reports its real PDU size.
            RegAreas.Add(new RegArea() { AreaName = "DBB", RegSample = "DB0.DBB0", AreaDescription = "DB块字节", AddressType = AddressType.DEC, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.ABCD, OCTByteSeq = OCTByteSeq.ABCDEFGH, AddressWidth = AddressWidth.AddressLayoutByte, RegDataType = RegDataType.Byte, OnceReadCnt = PDUSize - 18, RegRanges = new List<RegRange> { new RegRange(0, 5119) } });
            // The range ends at 5118 so a two-byte word starting at the last address still ends at
            // byte 5119. DBD below ends at 5116 for the same reason with four bytes.
            RegAreas.Add(new RegArea() { AreaName = "DBW", RegSample = "DB0.DBW0", AreaDescription = "DB块字", AddressType = AddressType.DEC, FourByteSeq = FourByteSeq.ABCD, OCTByteSeq = OCTByteSeq.ABCDEFGH, AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word, OnceReadCnt = PDUSize - 19, RegRanges = new List<RegRange> { new RegRange(0, 5118) } });
            RegAreas.Add(new RegArea() { AreaName = "DBD", RegSample = "DB0.DBD0", AreaDescription = "DB块双字", AddressType = AddressType.DEC, OCTByteSeq = OCTByteSeq.ABCDEFGH, AddressWidth = AddressWidth.AddressLayoutInt32, RegDataType = RegDataType.DoubleWord, OnceReadCnt = PDUSize - 21, RegRanges = new List<RegRange> { new RegRange(0, 5116) } });
            /* DB块   STRING  */
            RegAreas.Add(new RegArea() { AreaName = "STRING", RegSample = "DB0.STRING0[10]", AreaDescription = "DB块字符串,STRING0[10] 读取偏移量0,长度为10的字符串", AddressType = AddressType.DEC, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.ABCD, OCTByteSeq = OCTByteSeq.ABCDEFGH, AddressWidth = AddressWidth.AddressLayoutByte, RegDataType = RegDataType.Byte, OnceReadCnt = 1, ParentRegArea = RegAreas.FirstOrDefault(t => t.AreaName == "DBB"), RegRanges = new List<RegRange> { new RegRange(0, 5119) }});
            /* DB块   DTL[Date and Time Long] */
            RegAreas.Add(new RegArea() { AreaName = "DTL", RegSample = "DB0.DTL100", AreaDescription = "DB块时间,DTL100 读取偏移量100 的一个日期", AddressType = AddressType.DEC, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.ABCD, OCTByteSeq = OCTByteSeq.ABCDEFGH, AddressWidth = AddressWidth.AddressLayoutByte, RegDataType = RegDataType.Byte, OnceReadCnt = 1,  ParentRegArea = RegAreas.FirstOrDefault(t => t.AreaName == "DBB"), RegRanges = new List<RegRange> { new RegRange(0, 5119) } });
            // ToDictionary throws on a duplicate AreaName, so area names must be unique at this
            // point, inherited ones included.
            var areas = RegAreas.ToDictionary(t => t.AreaName);
            foreach (var item in RegAreas)
            {
                // Only bit areas get a parent byte area. This is how each bit register can later
                // be tied to the byte that holds it.
                if (item.RegDataType == RegDataType.Bit)
                {
                    // An area named X is paired with an area named X + "B" when one exists.
                    if (areas.TryGetValue(item.AreaName + "B", out var v))
                    {
                        item.ParentRegArea = v;
                    }
                    else if (item.AreaName == "DBX")
                    {
                        // "DBX" + "B" gives "DBXB", which does not exist, so DB bits are paired
                        // with DBB explicitly.
                        item.ParentRegArea = areas["DBB"];
                    }
                }
            }

        }

        /// <summary>
        /// Runs after each scan. It does work only after a PDU change, so ranges are rebuilt
        /// between scans rather than by SetupComm itself.
        /// </summary>
        private void S7_1200_ScanCompleted(object sender, EventArgs e)
        {
            if (PDUIsUpdate)
            {
                // Regroups only the ListenReg entries whose key equals the register's own name.
                // GetRegsRange then builds ListenRanges from them using the current per-area read
                // counts.
                this.ListenRanges = GetRegsRange(this.ListenReg.Where(t => t.Key == t.Value.RegName).ToDictionary(t => t.Key, t => t.Value));
                // Empties the command cache so commands built before the PDU change are created
                // again on next use.
                this.CmdBuffer.Clear();
                PDUIsUpdate = false;
            }
        }

        /// <summary>
        /// Reads one DB range, for example "DB1.DBW10~DBW20", in a single command and returns one
        /// RegInfo per address. If SetupComm fails, an empty dictionary comes back.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            if (SetupComm())
            {
                if (regNameRange.StartsWith("DB"))
                {
                    // Cache key for this exact range text. The first call builds the command, and
                    // later calls with the same text reuse it.
                    var key = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
                    var cmd = GetBufferCmd(key);
                    if (cmd == null)
                    {
                        // Finds the first STRING, DTL or DBX/DBB/DBW/DBD token. In "DB1.DBW10",
                        // "DB1" matches none of them because a digit follows DB, so the match is
                        // "DBW".
                        var area = GetRegArea(Regex.Match(regNameRange, @"STRING|DTL|DB[XBWD]").Value);
                        // Removes every "DBn." prefix, so "DB1.DBW10~DB1.DBW20" becomes
                        // "DBW10~DBW20" for the address parsers.
                        var addrRegName = Regex.Replace(regNameRange, @"DB\d{1,}\.", "");
                        // The digits right after the first "DB", which give the block number, e.g.
                        // 1 in "DB1.DBW10".
                        var dbNo = int.Parse(Regex.Match(regNameRange, @"(?<=DB)\d{1,}").Value);
                        RegRange regRange;
                        if (area?.AddressWidth == AddressWidth.AddressLayoutBit)
                        {
                            // Bit ranges are widened with AddressAlignment(HEX). The aligned bit
                            // range divided by 8 gives the start byte and the byte count to
                            // request. regRange keeps the exact bits asked for, which later filter
                            // the reply.
                            var s7ByteRegRange = S7Extersions.S7BitRegRangeParse(addrRegName);
                            var alignmentRange = new RegRange(s7ByteRegRange.StartAddr, s7ByteRegRange.EndAddr).AddressAlignment(AddressAlignmentType.HEX);
                            cmd = CreateCmd(area, alignmentRange.Min / 8, dbNo, DataDirect.Read, alignmentRange.RangeLength / 8);
                            regRange = new RegRange(s7ByteRegRange.StartAddr, s7ByteRegRange.EndAddr);
                        }
                        else
                        {
                            int length = 0;
                            if (area.AreaName == "STRING")
                            {
                                // Pulls every digit group after "STRING". The first is the byte
                                // offset and the second is the declared maximum length.
                                var stringInfo = Regex.Matches(Regex.Match(regNameRange, @"(?<=STRING)\S{1,}").Value, @"\d{1,}");
                                var offInt = int.Parse(stringInfo[0].Value);
                                var compLength = 200;
                                if (stringInfo.Count > 1)
                                {
                                    compLength = int.Parse(stringInfo[1].Value);
                                }
                                else
                                {
                                    // A STRING without a bracketed length cannot be sized, so the
                                    // read is refused.
                                    throw new Exception($"西门子PLC,STRING类型必须指定长度");
                                }
                                // Adds the two header bytes that precede the characters.
                                // "DB1.STRING10[20]" reads 22 bytes starting at byte 10, and
                                // regRange is 10..30.
                                length = compLength + 2;
                                regRange = new RegRange(offInt, offInt + compLength);
                            }
                            else if (area.AreaName == "DTL")
                            {
                                // A DTL value is always 12 bytes at the given offset.
                                var offInt = int.Parse(Regex.Match(regNameRange, @"(?<=DTL)\d{1,}").Value);
                                int compLength = 12;
                                length = compLength;
                                regRange = new RegRange(offInt, offInt + compLength);
                            }
                            else
                            {

                                regRange = GetRegRange(addrRegName, AddressType.DEC);
                                int allTagLength = regRange.RangeLength;
                                int typeSizeInByte = (int)area.AddressWidth / 8;
                                // Element count from a range of RangeLength n and an element size
                                // of w bytes: ceil((n-1+w)/w). The size is taken as the
                                // AddressWidth enum value divided by 8. For example, n=11 and w=2
                                // gives ceil(12/2)=6.
                                length = (int)Math.Ceiling((allTagLength - 1 + typeSizeInByte) * 1d / typeSizeInByte);
                            }
                            cmd = CreateCmd(area, regRange.Min, dbNo, DataDirect.Read, length);
                        }

                        // Area and range travel with the command because the reply decoder below
                        // reads them back from cmd, including when it comes from the cache.
                        cmd.RegArea = area;
                        cmd.RegRange = regRange;
                        CmdBuffer[key] = cmd;
                    }
                    // When the returned message already holds decoded registers (stored at the end
                    // of this method), they are returned without decoding again.
                    var msg = SendCmd(cmd);
                    if (msg.ChildRegs != null)
                    {
                        return msg.ChildRegs;
                    }
                    var result = new Dictionary<string, RegInfo>();
                    // On an error reply, the empty dictionary is returned and nothing is stored on
                    // the message.
                    if (msg.ErrorMsg == null)
                    {
                        var data = msg.DataBody.ToArray();
                        var dbNo = ((S7CommCmd)cmd).DBNo;
                        if (cmd.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                        {
                            var webServerRegRange = cmd.RegRange.AddressAlignment(AddressAlignmentType.HEX);
                            int minAddress = webServerRegRange.Min;
                            int maxAddress = webServerRegRange.Max;
                            // Byte i, bit j of the reply is bit address aligned.Min + i*8 + j,
                            // with bit 0 the least significant. If the aligned range starts at 16,
                            // bit 3 of data[0] is address 19, named "DB1.DBX2.3". Bits outside the
                            // requested range are skipped.
                            for (int i = 0; i < data.Length; i++)
                            {
                                for (int j = 0; j < 8; j++)
                                {
                                    var addr = webServerRegRange.Min + i * 8 + j;
                                    if (addr >= cmd.RegRange.Min && addr <= cmd.RegRange.Max)
                                    {
                                        var byteAddr = webServerRegRange.Min / 8 + i;
                                        var name = $"DB{dbNo}." + cmd.RegArea.AreaName + byteAddr.ToString() + "." + j.ToString();
                                        var s7BitReg = new S7BitReg(byteAddr, j);
                                        if (s7BitReg.StartAddress >= minAddress && s7BitReg.StartAddress <= maxAddress)
                                        {
                                            result.Add(name, new RegInfo(this, name, cmd.RegArea, s7BitReg.StartAddress) { Value = ((data[i] >> j) & 1) });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Seven zero bytes are appended so the 2-, 4- and 8-byte slices taken
                            // near the end of the data always have enough bytes. Missing bytes
                            // read as zero.
                            var testData = data.Concat(new byte[7]).ToArray();
                            if (cmd.RegArea.AreaName == "STRING")
                            {
                                // Skips the two header bytes and takes as many characters as byte
                                // 1 says are in use. The text is decoded with the register's own
                                // encoding.
                                byte[] strData = data.Skip(2).Take(data[1]).ToArray();
                                // Rebuilds the name from the start offset and DataLength minus the
                                // two header bytes. A 22-byte read at 10 gives "STRING10[20]".
                                var rName = $"DB{dbNo}.{cmd.RegArea.AreaName}{cmd.Address}[{cmd.DataLength - 2}]";
                                var RegInfo = new RegInfo(this, rName, cmd.RegArea, cmd.RegRange.Min) { Value = 0, Short = 0, Int32 = 0, Int64 = 0 };
                                var value = RegInfo.GetEncoding().GetString(strData);
                                RegInfo.ASCII = value;
                                RegInfo.StringValue = value;
                                RegInfo.Comment.StringLength = cmd.DataLength;
                                result.Add(rName, RegInfo);
                            }
                            else if (cmd.RegArea.AreaName == "DTL")
                            {
                                //DTL: 年(2) 月 日 星期 时 分 秒 纳秒(4)
                                var rName = $"DB{dbNo}.{cmd.RegArea.AreaName}{cmd.Address}";
                                var RegInfo = new RegInfo(this, rName, cmd.RegArea, cmd.RegRange.Min) { Value = 0, Short = 0, Int32 = 0, Int64 = 0 };
                                // Year is the big-endian bytes 0-1, then month, day, a weekday
                                // byte that is ignored, hour, minute and second. Bytes 8-11 are
                                // big-endian nanoseconds, divided by 100 to get ticks: 500,000,000
                                // ns becomes 5,000,000 ticks, shown as ".500". Bytes that do not
                                // form a valid date make the DateTime constructor throw.
                                var value = new DateTime((data[0] << 8) + data[1], data[2], data[3], data[5], data[6], data[7]).AddTicks(((data[8] << 24) + (data[9] << 16) + (data[10] << 8) + data[11]) / 100).ToString("yyyy-MM-dd HH:mm:ss.fff");
                                RegInfo.ASCII = value;
                                RegInfo.StringValue = value;
                                RegInfo.Comment.StringLength = cmd.DataLength;
                                result.Add(rName, RegInfo);
                            }
                            else
                            {
                                // One entry per address in the range, every byte offset included,
                                // with data[i] indexed relative to range Min. Value is built
                                // big-endian to match the area width.
                                for (int i = 0; i < cmd.RegRange.Max - cmd.RegRange.Min + 1; i++)
                                {
                                    try
                                    {
                                        var name = $"DB{dbNo}." + cmd.RegArea.AreaName + (cmd.RegRange.Min + i);
                                        int? val = null;
                                        if (cmd.RegArea.AddressWidth == AddressWidth.AddressLayoutByte)
                                        {
                                            val = data[i];
                                        }
                                        if (cmd.RegArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                                        {
                                            val = (data[i] << 8) + data[i + 1];
                                        }
                                        if (cmd.RegArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                                        {
                                            val = (data[i] << 24) + (data[i + 1] << 16) + (data[i + 2] << 8) + (data[i + 3]);
                                        }
                                        // Short, Int32 and Int64 read 2, 4 or 8 bytes from the
                                        // padded data at offset i. The bytes are reversed so
                                        // BitConverter sees them in little-endian order.
                                        var comm = new RegInfo(this, name, cmd.RegArea, cmd.RegRange.Min + i)
                                        {
                                            Value = val,
                                            Short = BitConverter.ToInt16(testData.Skip(i).Take(2).Reverse().ToArray(), 0),
                                            Int32 = testData.Length > i + 3 ? BitConverter.ToInt32(testData.Skip(i).Take(4).Reverse().ToArray(), 0) : 0,
                                            Int64 = testData.Length > i + 7 ? BitConverter.ToInt64(testData.Skip(i).Take(8).Reverse().ToArray(), 0) : 0
                                        };
                                        result.Add(name, comm);
                                    }
                                    catch (Exception)
                                    {
                                        // Rethrows unchanged, so a failure on any address ends the
                                        // whole read with the original exception.
                                        throw;
                                    }
                                }
                            }
                        }
                        // Stores the decoded registers on the message so the check above can
                        // return them as they are.
                        msg.ChildRegs = result;
                    }
                    return result;
                }
                else
                {
                    // Names without a DB prefix use the S7-200 SMART handling.
                    return base.ReadNReg(regNameRange);
                }

            }
            else
            {
                return new Dictionary<string, RegInfo>();
            }
        }


        /// <summary>
        /// 写寄存器
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Writes one DB register or area from int values, one value per byte or element.
            // STRING and DTL values are first turned into the PLC's byte layout.
            if (SetupComm())
            {
                if (regName.StartsWith("DB"))
                {
                    var key = $"{DeviceID}.{DataDirect.Write}_{regName}";
                    var cmd = GetBufferCmd(key);
                    if (cmd == null)
                    {
                        // Same token rule as the read path: the first STRING, DTL or
                        // DBX/DBB/DBW/DBD match picks the area.
                        var regX = Regex.Match(regName, @"(STRING|DTL|DB[XBWD])");
                        var area = GetRegArea(regX.Value);
                        var dbNo = int.Parse(Regex.Match(regName, @"(?<=DB)\d{1,}").Value);
                        int addrNo;
                        if (area.AreaName == "STRING")
                        {
                            // Writing starts one byte past the offset, at the in-use length byte,
                            // so the first header byte holding the maximum length is left as it
                            // is.
                            var addrAndLength = Regex.Match(regName, @"\d{1,}\[\d{1,}").Value.Split('[');
                            addrNo = int.Parse(addrAndLength[0]) + 1;
                            // Keeps at most the declared length of characters and stops at the
                            // first zero. The count is then put in front: "AB" to
                            // "DB1.STRING10[20]" writes 2,'A','B' starting at byte 11.
                            var writeString = @params.Take(int.Parse(addrAndLength[1])).TakeWhile(t => t != 0).ToList();
                            writeString.Insert(0, writeString.Count);
                            @params = writeString.ToArray();
                        }
                        else if (area.AreaName == "DTL")
                        {
                            addrNo = int.Parse(Regex.Match(regName, @"(?<=DTL)\d{1,}").Value);
                            var dtl = new List<byte>();
                            // The params are the characters of a date text, each int cast to a
                            // byte. DateTime.Parse turns them into a date, so the text must be in
                            // a form Parse accepts.
                            DateTime date = DateTime.Parse(Encoding.ASCII.GetString(@params.Select(t => (byte)t).ToArray()));
                            dtl.AddRange(BitConverter.GetBytes((short)date.Year).Reverse());// 年
                            dtl.Add((byte)date.Month);//月
                            dtl.Add((byte)date.Day);//日
                            dtl.Add(0);//星期
                            dtl.Add((byte)date.Hour);//小时
                            dtl.Add((byte)date.Minute);//分钟
                            dtl.Add((byte)date.Second);//秒
                            // Weekday is written as 0. Milliseconds are turned into nanoseconds
                            // and written as 4 big-endian bytes: 999 ms gives 999,000,000, which
                            // fits an int.
                            dtl.AddRange(BitConverter.GetBytes(date.Millisecond * 1000000).Reverse().ToArray());//纳秒
                            @params = dtl.Select(t => (int)t).ToArray();
                        }
                        else
                        {
                            var addrRegName = Regex.Replace(regName, @"DB\d{1,}\.", "");
                            if (area.AddressWidth == AddressWidth.AddressLayoutBit)
                            {
                                // Bit registers take the bit address from S7BitRegParse, while the
                                // other areas use the decimal address after the area name.
                                addrNo = S7Extersions.S7BitRegParse(addrRegName).StartAddress;
                            }
                            else
                            {
                                addrNo = TagExtersion.AddrParse(addrRegName, AddressType.DEC);
                            }
                        }
                        cmd = CreateCmd(area, addrNo, dbNo, DataDirect.Write, @params.Length);

                    }
                    // Length and values are set on every call, so a command taken from the cache
                    // goes out with this call's params.
                    cmd.DataLength = @params.Length;
                    cmd.WriteParams = @params.ToList();
                    return SendWriteCmd(cmd);
                }
                else
                {
                    return base.WriteReg(regName, @params);
                }
            }
            else
            {
                // A failed connection setup comes back as a false result instead of throwing.
                return (ExecuteResult<bool>)false;
            }
        }
        /// <summary>
        /// 通过寄存器名称读取多个寄存器的值。
        /// </summary>
        /// <param name="regName">起始寄存器名称</param>
        /// <param name="length">读取的寄存器数量</param>
        /// <returns></returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // Turns a start register plus a count into a range name and reads it through the range
            // overload.
            if (regName.StartsWith("DB"))
            {
                // The computed range name is remembered per start register and count in
                // RegLenRegRangeName, so the parsing below runs once for each pair.
                var keyName = $"{regName}_{length}";
                if (!RegLenRegRangeName.TryGetValue(keyName, out var regRangeName))
                {
                    var area = GetRegArea(Regex.Match(regName, "STRING|DTL|DB[XBWD]").Value);
                    var addrRegName = Regex.Replace(regName, @"DB\d{1,}\.", "");
                    if (area.RegDataType == RegDataType.Bit)
                    {
                        var s7bitReg = S7Extersions.S7BitRegParse(addrRegName);
                        // The last bit is start + length - 1, split back into byte and bit. Start
                        // bit 22 (DBX2.6) with length 4 ends at 25, giving "DB1.DBX2.6~3.1".
                        var addr = s7bitReg.StartAddress + length - 1;
                        s7bitReg = new S7BitReg(addr / 8, addr % 8);
                        regRangeName = regName + $"~{s7bitReg.ByteAddr}.{s7bitReg.BitAddr}";
                    }
                    else if (area.AreaName == "STRING")
                    {
                        // A STRING name already carries its own length, so the count is not used.
                        regRangeName = regName;
                    }
                    else
                    {
                        var addrRange = GetRegRange(addrRegName, AddressType.DEC);
                        // The count is added to the start address: "DB1.DBW10" with length 3
                        // becomes "DB1.DBW10~12".
                        regRangeName = regName + "~" + (addrRange.Min + length - 1).ToString();
                    }
                    RegLenRegRangeName.TryAdd(keyName, regRangeName);
                }
                return ReadNReg(regRangeName);
            }
            else
            {
                return base.ReadNReg(regName, length);
            }
        }
        /// <summary>
        /// Expands a range name into RegInfo entries without talking to the PLC. Each entry has the
        /// block number in Extend, and bit, STRING and DTL entries also get a parent byte register.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }
            // Upper-casing lets lower-case names match the area patterns and area names.
            regNameRange = regNameRange.ToUpper();
            if (regNameRange.StartsWith("DB"))
            {
                Dictionary<string, RegInfo> result = new Dictionary<string, RegInfo>();
                var regX = Regex.Match(regNameRange, @"(STRING|DTL|DB[XBWD])");
                var area = GetRegArea(regX.Value);
                // An unknown area token gives an empty result instead of an error.
                if (area != null)
                {
                    if (int.TryParse(Regex.Match(regNameRange, @"(?<=DB)\d{1,}").Value, out int db))
                    {
                        var regName = Regex.Replace(regNameRange, @"DB\d{1,}\.", "");
                        if (area.RegDataType == RegDataType.Bit)
                        {
                            // Each candidate byte from the start byte is expanded into bits 0-7. A
                            // bit is kept only when its bit address lies between the start and end
                            // bit addresses of the range.
                            var regRange = S7Extersions.S7BitRegRangeParse(regNameRange);
                            var minByteAddr = regRange.StartReg.StartAddress;
                            var maxByteAddr = regRange.EndReg.StartAddress;
                            for (int i = 0; i < maxByteAddr - minByteAddr + 1; i++)
                            {
                                for (int j = 0; j < 8; j++)
                                {
                                    // The parent is the byte holding the bit, named by turning
                                    // "DBX" into "DBB", e.g. "DB1.DBB2" for "DB1.DBX2.3", and
                                    // placed at that byte address.
                                    var parentName = ($"DB{db}." + area.AreaName + (regRange.StartReg.ByteAddr + i)).Replace("X", "B");
                                    var name = $"DB{db}." + area.AreaName + (regRange.StartReg.ByteAddr + i) + "." + j;
                                    var s7BitReg = S7Extersions.S7BitRegParse(name);
                                    if (s7BitReg.StartAddress >= minByteAddr && s7BitReg.StartAddress <= maxByteAddr)
                                    {
                                        var addr = S7Extersions.S7BitRegParse(name);
                                        result.Add(name, new RegInfo(this, name, area, addr.StartAddress) { Extend = db, ParentReg = new RegInfo(this, parentName, area.ParentRegArea, addr.ByteAddr) { Extend = db } });
                                    }
                                }
                            }
                        }
                        else if (area.AreaName == "STRING")
                        {
                            /*
                            在 XX[YY] 格式中，XX 是字符串偏移量，YY 是以字节为单位的字符串最大长度。
                            该存储区包含两个附加字节。 第一个字节表示 STRING 的总长度，
                            第二个字节表示最新赋过值的字符串的有效长度。
                            */
                            //这个比较特殊 我们需要在注释上存一些STRING信息
                            var addrOff = int.Parse(Regex.Match(regNameRange, @"(?<=STRING)\d{1,}").Value);
                            // The number in brackets, e.g. 20 in "DB1.STRING10[20]", is the
                            // maximum character count.
                            var stringLength = int.Parse(Regex.Match(regNameRange, @"(?<=\[)\d{1,}(?=\])").Value);
                            var oReg = new RegInfo(this, regNameRange, area, addrOff) { Extend = db };
                            // The parent is a DBB register at the string's offset, and it is given
                            // this register's Comment. The view type and length are then set on
                            // that Comment.
                            oReg.ParentReg = new RegInfo(this, $"DB{db}.DBB{addrOff}", area.ParentRegArea, addrOff) { Comment = oReg.Comment };
                            oReg.Comment.ViewType = RegViewType.String;
                            oReg.Comment.StringLength = stringLength;
                            result.Add(regNameRange, oReg);
                        }
                        else if (area.AreaName == "DTL")
                        {
                            //DTL类型 是一个固定的日期时间格式数据类型  实质为12字节数据 
                            var addrOff = int.Parse(Regex.Match(regNameRange, @"(?<=DTL)\d{1,}").Value);
                            // A DTL is shown as a string over its fixed 12 bytes. The parent is
                            // the DBB register at the same offset.
                            int stringLength = 12;
                            var regInfo = new RegInfo(this, regNameRange, area, addrOff) { Extend = db };
                            regInfo.Comment.ViewType = RegViewType.String;
                            regInfo.Comment.StringLength = 12;
                            regInfo.ParentReg = new RegInfo(this, $"DB{db}.DBB{addrOff}", area.ParentRegArea, addrOff) { Comment = regInfo.Comment };
                            regInfo.Comment.ViewType = RegViewType.String;
                            regInfo.Comment.StringLength = stringLength;
                            result.Add(regNameRange, regInfo);
                        }
                        else
                        {
                            //其他的为以字节为单位的类型，按字节地址寻找
                            var range = GetRegRange(regName, AddressType.DEC);
                            // Element size in bytes is taken as the RegDataType value divided by
                            // 8.
                            var length = (int)area.RegDataType / 8;
                            int min = range.Min;
                            int max = range.Max;
                            // For multi-byte types, min is rounded up to even and max down to
                            // even, then the loop steps by the element size. With size 2, range
                            // 3..11 gives 4, 6, 8, 10. With size 4, range 3..13 gives 4, 8, 12.
                            if (length > 1 && (range.Min % 2) != 0)
                            {
                                min = range.Min + (2 - range.Min % 2);
                            }
                            if (length > 1)
                            {
                                max = range.Max - range.Max % 2;
                            }
                            for (int i = 0; i < (max - min + 1); i += length)
                            {
                                var ofAddr = min + i;
                                var name = $"DB{db}.{area.AreaName}{ofAddr}";
                                result.Add(name, new RegInfo(this, name, area, ofAddr) { Extend = db });
                            }
                        }
                    }
                    else
                    {
                        // A DB name with no readable block number is rejected, and the range text
                        // is put in the message.
                        throw new Exception("S7协议DBNo 解析错误,寄存器名称是:" + regNameRange);
                    }
                }
                return result;
            }
            else
            {
                return base.GetRegistersByRangeName(regNameRange);
            }
        }
        protected override bool Handshake()
        {
            // Passes the same two-byte list as both arguments of the inherited handshake overload.
            return Handshake(new List<byte> { 0x02, 0x01 }, new List<byte> { 0x02, 0x01 });
        }
        /// <summary>
        /// Makes sure the link is ready. It returns at once when already connected. Otherwise it
        /// runs the handshake and then an S7 Setup Communication request asking for a 960-byte PDU.
        /// </summary>
        protected virtual bool SetupComm()
        {

            if (ConnectState == SCADA.Comm.ConnectStates.Connected)
            {
                return true;
            }
            if (Handshake())
            {
                bool result = false;
                // ISO-on-TCP COTP data header that sits between the TPKT header and the S7 header.
                var step1 = new List<byte>() { 0x02, 0xF0, 0x80 };
                List<byte> step2 = new List<byte>()
                {
                        0xF0,  //Setup Communication
                        0x00,  //Reserved
                        0x00,  //Max AmQ calling High
                        0x01,  //Max AmQ calling Low
                        0x00,  //Max AmQ called High
                        0x01,  //Max AmQ called Low
                        0x03,  //PDU Length High
                        0xC0,  //PDU Length Low (960)
                    };
                S7CommCmdHeader tpkt = new S7CommCmdHeader();
                tpkt.ProtocolDataUnit = 2;
                // The request carries only the setup parameters and no data part.
                tpkt.ParameterLength = step2.Count;
                tpkt.DataLength = 0;
                // TPKT header starting with version 3 and a reserved 0. The total length is added
                // next.
                List<byte> telegram = new List<byte>()
                {
                    0x03,0x0
                };
                var tpducmd = tpkt.Encoding();
                // Total frame length, big-endian. The 7 covers the 4 TPKT bytes and the 3 COTP
                // bytes, so it equals the full telegram built here.
                telegram.AddRange(BitConverter.GetBytes((short)(tpducmd.Count + step2.Count + 7)).Reverse()/*tpktLength*/);
                telegram.AddRange(step1);
                telegram.AddRange(tpducmd);
                telegram.AddRange(step2);
                // Holds the comm object so no other exchange can interleave between this request
                // and its reply.
                lock (this.Comm)
                {
                    // Reads the first 4 bytes, then the rest of the reply. Bytes 2-3 give the TPKT
                    // total length, which counts those 4 bytes, so 4 is subtracted.
                    var setData = this.Comm.ReadBytes(telegram, new SCADA.Comm.ResponseInfo(SCADA.Comm.ResponseType.LengthAndUnknownLength) { Length = 4, ComputeLengthFromData = (data) => (data[2] << 8) + data[3] - 4 });
                    // The reply is accepted only when byte 5 is 0xF0. A null reply also fails
                    // here, because ?. yields null, which is not equal to 0xF0.
                    if (setData?[5] != 0xF0)
                    {
                        ScadaExtersion.PrintDebugLine(GetType().Name + " " + this.Comm?.CommInfo + " " + DeviceID + " 在握手时收到的数据长度小于5");
                    }
                    else
                    {
                        result = true;
                        // The PDU size granted by the PLC, big-endian at bytes 25-26 of the reply.
                        int pdusize = (setData[25] << 8) + setData[26];
                        if (PDUSize != pdusize)
                        {
                            PDUSize = pdusize;
                            // Only DBB, DBW and DBD are resized. The DBX, STRING and DTL read
                            // counts are left as they are.
                            foreach (var item in RegAreas.Where(t => Regex.IsMatch(t.AreaName, "DB[BWD]")))
                            {
                                if (item.RegDataType == RegDataType.Byte)
                                {
                                    item.OnceReadCnt = PDUSize - 18;
                                }
                                else if (item.RegDataType == RegDataType.Word)
                                {
                                    item.OnceReadCnt = (PDUSize - 18 - 2);
                                }
                                else if (item.RegDataType == RegDataType.DoubleWord)
                                {
                                    // Usable bytes rounded down to a multiple of 4, minus one
                                    // double word, plus 1. For a PDU of 960: 942 rounded down to
                                    // 940, then 940-4+1 gives 937. Word reads get 940.
                                    item.OnceReadCnt = (PDUSize - 18 - (PDUSize - 18) % 4) - 4 + 1;
                                } 
                            }
                            // Flags the change so the scan-completed handler rebuilds listen
                            // ranges and clears cached commands.
                            PDUIsUpdate = true;
                        }
                    }
                }
                return result;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 写多个寄存器,支持一些复杂类型的写入
        /// </summary>
        /// <param name="encoding">仅当值为字符串且不是byte 字符串的时候有效</param>
        /// <returns></returns>
        public override bool WriteMulReg(Dictionary<string, object[]> values, Encoding encoding = null)
        {
            // Writes several registers in as few requests as it can. Keys are resolved to RegInfo
            // and values turned into int lists. Neighbouring values of the same block and area are
            // merged, and the result is split into PDU-sized batches.
            var dic = new Dictionary<RegInfo, object[]>();
            foreach (var item in values)
            {
                var varName = item.Key.ToUpper();
                // A key is first looked up as an annotated variable or register name, compared as
                // given. Otherwise the upper-cased key itself is used as the register name.
                var regName = RegAnnotations.Values.FirstOrDefault(t => t.Variable == item.Key || t.RegName == item.Key)?.RegName ?? varName;
                var reg = GetRegisters(regName).FirstOrDefault().Value;
                dic[reg] = item.Value;
            }
            dic = dic.OrderBy(t => t.Key.Address).ToDictionary(t => t.Key, t => t.Value);
            var regValues = new Dictionary<RegInfo, List<int>>();
            foreach (var item in dic)
            {
                // Values become ints with the given encoding, or UTF-8 when none is passed.
                regValues[item.Key] = GetWriteByte(item.Key, encoding ?? Encoding.UTF8, item.Value);
            }
            // Groups by block prefix plus area name, e.g. "DB1.DBW". Only items in the same block
            // and area can be merged.
            foreach (var item in regValues.GroupBy(t => Regex.Match(t.Key.RegName, @"^DB\d+\.").Value + t.Key.RegArea.AreaName))
            {
                var kvs = item.Select(t => t).OrderBy(t => t.Key.Address).ToList();
                if (kvs.Count > 1)
                {
                    var first = kvs[0];
                    for (int i = 1; i < kvs.Count; i++)
                    {
                        var next = kvs[i];
                        // Merges when the next item starts exactly where the current one ends and
                        // the combined count stays below OnceReadCnt. With 2-byte elements, DBW10
                        // holding 2 values ends at 14, so DBW14 joins it. The merged item can then
                        // absorb further neighbours.
                        if ((first.Key.Address + first.Value.Count * ((int)first.Key.RegArea.RegDataType / 8) == next.Key.Address) && (first.Value.Count + next.Value.Count < next.Key.RegArea.OnceReadCnt))
                        {
                            first.Value.AddRange(next.Value);
                            regValues.Remove(next.Key);
                        }
                        else
                        {
                            // A gap or a full item makes the next one the new merge target.
                            first = kvs[i];
                        }
                    }
                }
            }
            var regCmdLength = new Dictionary<RegInfo, int>();
            foreach (var item in regValues)
            {
                // Bytes per item are the element count times the element size, but never fewer
                // than the count, which covers areas whose size divides to 0. 16 is added, plus
                // one pad byte for an odd count: 3 bytes gives 20.
                int dataBytes = Math.Max(item.Value.Count * ((int)item.Key.RegArea.RegDataType / 8), item.Value.Count);
                regCmdLength[item.Key] = 16 + dataBytes + dataBytes % 2;
            }
            var needWriteData = regValues.ToList();
            do
            {
                Dictionary<RegInfo, List<int>> writeSpan = new Dictionary<RegInfo, List<int>>();
                // Each batch starts with the first item still waiting. Any other waiting item is
                // added while the batch's summed lengths plus the new item stay within PDUSize -
                // 12. A first item larger than that still goes out on its own.
                for (int i = 0; i < needWriteData.Count; i++)
                {
                    var item = needWriteData[i];
                    if (regValues.TryGetValue(item.Key, out var val))
                    {
                        writeSpan.Add(item.Key, val);
                        regValues.Remove(item.Key);
                        for (int v = 0; v < needWriteData.Count; v++)
                        {
                            if (regValues.ContainsKey(needWriteData[v].Key))
                            {
                                int totalByte = 0;
                                foreach (var item2 in writeSpan)
                                {
                                    totalByte += regCmdLength[item2.Key];
                                }
                                if (totalByte + regCmdLength[needWriteData[v].Key] <= PDUSize - 12)
                                {
                                    writeSpan.Add(needWriteData[v].Key, regValues[needWriteData[v].Key]);
                                    regValues.Remove(needWriteData[v].Key);
                                }
                            }
                        }
                        break;
                    }
                }
                // Each batch is one request. The first failed batch stops the loop and later
                // batches are not sent.
                var status = WriteMulReg(writeSpan);
                if (!status)
                {
                    return status;
                }
            } while (regValues.Count > 0);

            return true;
        }

        /// <summary>
        /// Builds one write command per register and sends them together as a single multi-write,
        /// cached under the joined register names.
        /// </summary>
        protected virtual bool WriteMulReg(Dictionary<RegInfo, List<int>> regValues)
        {
            if (SetupComm())
            {
                var key = $"{DeviceID}.{DataDirect.Write}_{string.Join("_", regValues.Keys.Select(t => t.RegName))}";
                var cmd = GetBufferCmd(key);
                if (cmd == null)
                {
                    List<S7CommCmd> s7CommCmds = new List<S7CommCmd>();
                    foreach (var item in regValues)
                    {
                        string regName = item.Key.RegName;
                        RegArea area;
                        int addrNo, dbNo;
                        if (regName.StartsWith("DB"))
                        {
                            area = GetRegArea(Regex.Match(regName, "STRING|DB[XBWD]").Value);
                            dbNo = int.Parse(Regex.Match(regName, @"(?<=DB)\d{1,}").Value);
                            // Same STRING layout as WriteReg: it starts at the length byte and
                            // puts the character count in front. The caller's list is rewritten in
                            // place.
                            if (area.AreaName == "STRING")
                            {
                                var addrAndLength = Regex.Match(regName, @"\d{1,}\[\d{1,}").Value.Split('[');
                                addrNo = int.Parse(addrAndLength[0]) + 1;
                                int writeMaxLength = int.Parse(addrAndLength[1]);
                                var writeString = item.Value.Take(writeMaxLength).TakeWhile(t => t != 0).ToList();
                                writeString.Insert(0, writeString.Count);
                                item.Value.Clear();
                                item.Value.AddRange(writeString);
                            }
                            else
                            {
                                var addrRegName = Regex.Replace(regName, @"DB\d{1,}\.", "");
                                if (area.AddressWidth == AddressWidth.AddressLayoutBit)
                                {
                                    addrNo = S7Extersions.S7BitRegParse(addrRegName).StartAddress;
                                }
                                else
                                {
                                    addrNo = TagExtersion.AddrParse(addrRegName, AddressType.DEC);
                                }
                            }
                        }
                        else
                        {
                            area = GetRegArea(TagExtersion.AreaParse(regName));
                            dbNo = 0;//S7_1200 has no V areas, so a non-DB item has no block number
                            addrNo = area.AddressWidth == AddressWidth.AddressLayoutBit ? S7Extersions.S7BitRegParse(regName).StartAddress : TagExtersion.AddrParse(regName, AddressType.DEC);
                        }
                        // Each command's length and values come from the item's possibly rewritten
                        // list.
                        var cmdTemp = CreateCmd(area, addrNo, dbNo, DataDirect.Write, item.Value.Count);
                        cmdTemp.DataLength = item.Value.Count;
                        cmdTemp.WriteParams = item.Value.ToList();
                        s7CommCmds.Add(cmdTemp);
                    }

                    cmd = CreateMulWriteCmd(s7CommCmds);
                }
                // The write result is cast to bool, so only success or failure reaches the caller.
                return (bool)SendWriteCmd(cmd);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Wraps the per-register commands in one multi-write command that carries this device's
        /// address and the write direction.
        /// </summary>
        internal S7MulWriteCmd CreateMulWriteCmd(List<S7CommCmd> cmds)
        {
            return new S7MulWriteCmd()
            {
                DeviceAddress = this.DeviceAddress,
                DataDirect = DataDirect.Write,
                S7CommCmds = cmds,
            };
        }

    }
}
