/*
 * Adds NCK variable reads to the S7_300 driver. A tag name is looked up in TagDic, and its NCK
 * address is copied into a CNC840DslCmd. That command wraps one read parameter item in TPKT, COTP
 * and S7 body bytes. The reply is cut down to its data bytes and decoded either as a double or as
 * ASCII text. The two-argument ReadNReg overload defers to the base class only while connected,
 * while the one-argument overload performs the tag read itself once SetupComm succeeds. An unknown
 * tag, a failed setup or a rejected reply yields an empty dictionary.
 */
using SCADA;
using SCADA.Attr;
using SCADA.Drive.Siemens.S7Comm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SCADA.Comm;

namespace SCADA.Drive.Siemens
{
    /// <summary>
    /// Builds on the base S7 driver with this device's name and binary coding, and reads named NCK
    /// tags from TagDic.
    /// </summary>
    [Company("西门子(Siemens)")]
    public class CNC840Dsl : S7_300
    {
        /// <summary>
        /// Converts the text address with ParseAddress and chains to the int constructor, so both
        /// constructors end with the same settings.
        /// </summary>
        public CNC840Dsl(Comm.IComm commWay, string address) : this(commWay, ParseAddress(address))
        {
           
        }
        public CNC840Dsl(Comm.IComm commWay, int address) : base(commWay,address)
        {
            TargetDevice = "CNC840Dsl";
            DeviceAddress = address;
            // This runs after the base constructor, so binary coding replaces whatever CodeType
            // the base left.
            this.CodeType = CodeType.Bin;
        }


        /// <summary>
        /// Maps each tag name to the NCK area, unit, column, line, module and line count sent for
        /// it. Per-axis tags such as 机械坐标轴1 to 5 share one column and module and differ only in
        /// NCKLineNumber 1 to 5. Entries that set no RegViewType keep the enum's default value, so
        /// ReadNReg decodes them as text unless that default is Double. Many later entries carry
        /// identical addresses and so produce the same request.
        /// </summary>
        private readonly Dictionary<string, NCKItem> TagDic = new Dictionary<string, NCKItem>
        {
            {"机床版本",new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.N, Unit=1,NCKColumnNumber=18040,NCKLineNumber= 1, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"机床ID", new NCKItem(){RegViewType=RegViewType.String  ,  Area=NckArea.N, Unit=1,NCKColumnNumber=18030,NCKLineNumber= 1, NCKModule=NCKModule.M, NCKLineCount=1 } },
            {"机床类型", new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.N, Unit=1,NCKColumnNumber=18040,NCKLineNumber=4, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"操作模式", new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.C, Unit=1,NCKColumnNumber=12,NCKLineNumber= 1, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"运行状态", new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.C, Unit=1,NCKColumnNumber=11,NCKLineNumber= 1, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"加工件数", new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.C, Unit=1,NCKColumnNumber=121,NCKLineNumber=1, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"进给设定速度",new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.C, Unit=1,NCKColumnNumber=2,NCKLineNumber= 1, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"进给实际速度", new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.C, Unit=1,NCKColumnNumber=1,NCKLineNumber= 1, NCKModule=NCKModule.M, NCKLineCount=1}},
            {"主轴设定速度", new NCKItem(){RegViewType=RegViewType.String  , Area=NckArea.C, Unit=1,NCKColumnNumber=3,NCKLineNumber=4, NCKModule=NCKModule.SSP, NCKLineCount=1}},
            {"主轴实际速度", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.C, Unit=1,NCKColumnNumber=2,NCKLineNumber=1, NCKModule=NCKModule.SSP, NCKLineCount=1 } },
            {"主轴倍率", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.C, Unit=1,NCKColumnNumber=4,NCKLineNumber=1, NCKModule=NCKModule.SSP, NCKLineCount=1 } },
            {"进给倍率", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.C, Unit=1,NCKColumnNumber=3,NCKLineNumber=1, NCKModule=NCKModule.SMA, NCKLineCount=1 } },
            {"循环时间", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.N, Unit=1,NCKColumnNumber=20,NCKLineNumber=1, NCKModule=NCKModule.DIAGN, NCKLineCount=1 } },
            {"剩余时间", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.C, Unit=1,NCKColumnNumber=298,NCKLineNumber=1,   NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"加工程序名称", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.C, Unit=1,NCKColumnNumber=12,NCKLineNumber=1,   NCKModule=NCKModule.SPARPP,NCKLineCount=1 } },
            {"获取轴名称", new NCKItem(){RegViewType=RegViewType.String  ,Area=NckArea.C, Unit=1,NCKColumnNumber=20080,NCKLineNumber=1,   NCKModule=NCKModule.M,NCKLineCount=5 } },
            {"机械坐标轴1",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=2,NCKLineNumber=1, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"机械坐标轴2",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=2,NCKLineNumber=2, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"机械坐标轴3",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=2,NCKLineNumber=3, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"机械坐标轴4",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=2,NCKLineNumber=4, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"机械坐标轴5",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=2,NCKLineNumber=5, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"相对坐标/工件坐标轴1",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=25,NCKLineNumber=1, NCKModule=NCKModule.SEGA,NCKLineCount=1 } },
            {"相对坐标/工件坐标轴2",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=25,NCKLineNumber=2, NCKModule=NCKModule.SEGA,NCKLineCount=1 } },
            {"相对坐标/工件坐标轴3",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=25,NCKLineNumber=3, NCKModule=NCKModule.SEGA,NCKLineCount=1 } },
            {"相对坐标/工件坐标轴4",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=25,NCKLineNumber=4, NCKModule=NCKModule.SEGA,NCKLineCount=1 } },
            {"相对坐标/工件坐标轴5",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=25,NCKLineNumber=5, NCKModule=NCKModule.SEGA,NCKLineCount=1 } },
            {"剩余坐标轴1",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=3,NCKLineNumber=1, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"剩余坐标轴2",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=3,NCKLineNumber=2, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"剩余坐标轴3",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=3,NCKLineNumber=3, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"剩余坐标轴4",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=3,NCKLineNumber=4, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"剩余坐标轴5",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.C,Unit=1,NCKColumnNumber=3,NCKLineNumber=5, NCKModule=NCKModule.SMA,NCKLineCount=1 } },
            {"当前刀具号",new NCKItem(){ RegViewType=RegViewType.Double  ,Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警数量",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"刀具半径补偿编号",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"刀具长度补偿编号",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"长度补偿X",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"长度补偿Z",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"刀具磨损半径",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"刀沿位置",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"母线电压",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"电机功率（第2轴）",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"电机温度（第3轴）",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"电机电流（第1轴）",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"R变量（可配置）",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"工件需求数",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"R参数（主轴负载）",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"P参数（可配置）",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警字符串拼接",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警1",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警2",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警3",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警4",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警5",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警6",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警7",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警8",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警9",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警10",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警11",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警12",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警13",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警14",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警15",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
            {"报警16",new NCKItem(){  Area=NckArea.N,Unit=1,NCKColumnNumber=18040,NCKLineNumber=1, NCKModule=NCKModule.M,NCKLineCount=1 } },
        };
        /// <summary>
        /// Delegates to the base Handshake overload with this device's two fixed byte lists; their
        /// meaning is defined by that overload.
        /// </summary>
        protected override bool Handshake()
        {
            return Handshake(new List<byte> { 0x04, 0x00 }, new List<byte> { 0x0D, 0x04 });
        }
        /// <summary>
        /// Goes through the base S7 read only while ConnectState is Connected. Otherwise it returns
        /// an empty dictionary without using the link, so callers must treat an empty result as no
        /// data.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            if (ConnectState == ConnectStates.Connected)
            {
                return base.ReadNReg(regName, length);
            }
            else
            {
                return new Dictionary<string, RegInfo>();
            }

        }
        /// <summary>
        /// regNameRange must match a TagDic key exactly, or the result is empty. SetupComm is
        /// called first and, being left of &amp;&amp;, runs even for names that are not in the
        /// table.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            if (SetupComm() && TagDic.TryGetValue(regNameRange, out NCKItem item))
            {
                // The reply is read as a 4-byte head whose bytes 2-3 hold the total packet length
                // big-endian. ComputeLengthFromData therefore returns the remainder; for example,
                // 0x00,0x21 gives 33 - 4 = 29 more bytes.
                List<byte> Response = Comm.ReadBytes(new CNC840DslCmd
                {
                    Area=item.Area,
                    Unit=item.Unit,
                    NCKColumnNumber=item.NCKColumnNumber,
                    NCKLineNumber=item.NCKLineNumber,
                    NCKModule=item.NCKModule,
                    NCKLineCount=item.NCKLineCount

                }.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                {
                    Length = 4,
                    ComputeLengthFromData = (data) => (data[2] << 8) + data[3] - 4
                });
                //第21字节是返回码(0xFF成功),23-24是数据字节数,数据从第25字节开始(NCK数据为小端)
                if (Response?.Count > 25 && Response[21] == 0xFF)
                {
                    // Count > 25 ensures at least one data byte. The big-endian count at 23-24,
                    // e.g. 0x00,0x08, takes 8 bytes, and Take stops at the end of the list if the
                    // count claims more than arrived.
                    byte[] data = Response.Skip(25).Take((Response[23] << 8) + Response[24]).ToArray();
                    var reg = new RegInfo { RegName = regNameRange, Protocol = this };
                    if (item.RegViewType == RegViewType.Double)
                    {
                        reg.Double = BitConverter.ToDouble(data, 0);
                    }
                    else
                    {
                        // Trailing NUL padding is removed; for example, bytes 41 42 00 00 become
                        // "AB", while NULs before other text stay.
                        reg.StringValue = Encoding.ASCII.GetString(data).TrimEnd('\0');
                    }
                    // The single entry is keyed by the requested name and refers back to this
                    // driver through Protocol.
                    return new Dictionary<string, RegInfo> { { regNameRange, reg } };
                }
            }
            // An unknown tag, a failed SetupComm, a reply of 25 bytes or fewer, or a return code
            // other than 0xFF all end here.
            return new Dictionary<string, RegInfo>();
        }
    }

    /// <summary>
    /// Builds one NCK read request: a single S7NCKParameterItem inside an S7 body, preceded by COTP
    /// bytes and a TPKT header. The bytes are cached after the first Encoding call.
    /// </summary>
    internal class CNC840DslCmd : BaseCmd
    {
        internal TPKT TPKT { get; set; } = new TPKT();
        /// <summary>
        /// Three fixed bytes sent between the TPKT header and the S7 body; their count enters
        /// TPKT.Length.
        /// </summary>
        internal List<byte> COTPByte { get; set; } = new List<byte>
        {
            0x02,
            0xF0,
            0x80
        };

        /// <summary>
        /// The header carries a fixed protocol data unit of 0x13. The parameter starts empty, and
        /// Encoding fills in its function code and item.
        /// </summary>
        internal S7CommBody S7CommBody { get; set; } = new S7CommBody
        {
            Header = new S7CommCmdHeader { ProtocolDataUnit = 0x13 },
            Parameter = new S7CommParameter(),
        };
        /// <summary>
        /// Column, line, module, line count, area and unit are passed unchanged into the
        /// S7NCKParameterItem.
        /// </summary>
        internal short NCKColumnNumber { get; set; }
        internal short NCKLineNumber { get; set; }
        internal NCKModule NCKModule { get; set; }
        internal byte NCKLineCount { get; set; }
        internal NckArea Area { get; set; }
        /// <summary>
        /// Defaults to 0x00, but every TagDic entry sets Unit to 1 before the command is built.
        /// </summary>
        internal byte Unit { get; set; } = 0x00;

        public override List<byte> Encoding()
        {
            // Once encoded, the same SendByte list is returned, so property changes made after the
            // first Encoding call are never sent. Set every address field before encoding.
            if (IsCoded)
            {
                return SendByte;
            }
            else
            {
                S7CommBody.Parameter.FunctionCode = FunctionCode.Read;
                // A fresh item list on each build keeps exactly one parameter item in the request.
                S7CommBody.Parameter.S7CommParameterItems = new List<BaseS7CommParameterItem>();
                S7NCKParameterItem PamameterItem = new S7NCKParameterItem
                {
                   NCKColumnNumber=this.NCKColumnNumber,
                   NCKLineNumber=this.NCKLineNumber,
                   NCKModule=this.NCKModule,
                   NCKLineCount=this.NCKLineCount,
                   Area=this.Area,
                   NckUnit=this.Unit,
                };
                S7CommBody.Parameter.S7CommParameterItems.Add(PamameterItem);

                List<byte> SendAdress = new List<byte>();
                List<byte> SendData = S7CommBody.Encoding();
                // SendData must be encoded first because its size is needed here. The TPKT length
                // covers the whole packet: COTP bytes + S7 body + the 4-byte TPKT header, e.g. 3 +
                // 30 + 4 = 37.
                TPKT.Length = COTPByte.Count + SendData.Count + 4;
                SendAdress.AddRange(TPKT.Encoding());
                SendAdress.AddRange(COTPByte);

                SendAdress.AddRange(SendData);

                // Stores the assembled bytes in the SendByte inherited from BaseCmd so later calls
                // return them unchanged.
                SendByte = SendAdress;

                IsCoded = true;
                return SendByte;
            }

        }
    }
    /// <summary>
    /// Address record for one TagDic entry. ReadNReg copies every field except RegViewType into
    /// CNC840DslCmd; RegViewType only chooses between double and text decoding.
    /// </summary>
    class NCKItem
    {
        public RegViewType RegViewType { get; set; }
        public NckArea Area { get; set; }
        public byte Unit { get; set; }
        public short NCKColumnNumber { get; set; }
        public short NCKLineNumber { get; set; }
        public NCKModule NCKModule { get; set; }
        public byte NCKLineCount { get; set; }
    }
}
