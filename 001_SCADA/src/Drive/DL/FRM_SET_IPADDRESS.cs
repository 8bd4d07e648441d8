/*
 * Reads values from electricity meters with DL/T645-2007 read frames over a serial link. Each
 * register a user can listen to is a fixed name in FuntionCode, which gives the four-byte data
 * identifier, the count of BCD data bytes and the decimal places. OnBeforeScan turns requested
 * names into listened registers. Each OnScan then asks ReadPointValue for every register: it
 * builds a frame with CreateCommand, sends it through Comm.ReadBytes and decodes the reply into
 * the register's Double. The 12-digit MeterAddress goes into every frame, and values flow only
 * from the meter into the registers.
 */
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace SCADA.Drive.DL
{

    /// <summary>
    /// DL/T645-2007规约
    /// </summary>
    [System.ComponentModel.DisplayName("DL/T645-2007")]
    [System.ComponentModel.Description("此协议支持国符合网 DL/L645-2007 规约的电表")]
    [SCADA.Attr.DefaultCommWay(typeof(SerialComm), BaudRate = 9600, DataBits = 8, Parity = System.IO.Ports.Parity.Even, StopBits = System.IO.Ports.StopBits.One)]
    public class DLT645 : BaseProtocol
    {
        /// <summary>
        /// The base gets no comm, and Comm is assigned afterwards. The numeric address is
        /// left-padded to twelve digits, so address 1 becomes 000000000001.
        /// </summary>
        public DLT645(IComm comm, int address = 1) : base(null, address)
        {
            this.Comm = comm;
            TargetDevice = "DLT645";
            this.MeterAddress = address.ToString().PadLeft(12, '0');
        }

        /// <summary>
        /// Chains with 0, so the base address is 0 and only MeterAddress carries the given string.
        /// Longer strings keep their first twelve characters, and shorter ones are left-padded with
        /// zeros.
        /// </summary>
        public DLT645(IComm comm, string address) : this(comm, 0)
        {
            if (address.Length >= 12)
                this.MeterAddress = address.Substring(0, 12);
            else
                this.MeterAddress = address.PadLeft(12, '0');
        }

        /// <summary>
        /// 电表地址
        /// </summary>
        public string MeterAddress { get; set; }

        /// <summary>
        /// 功能码、字节数、小数点数
        /// </summary>
        Dictionary<string, DLT645DetectionItem> FuntionCode { get; } = new Dictionary<string, DLT645DetectionItem>()
        {
            //能量
           { "当前组合有功总电能",  new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x00,0x00 } } },
           { "当前组合有功费率1电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x01,0x00 } } },
           { "当前组合有功费率2电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x02,0x00 } } },
           { "当前组合有功费率3电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x03,0x00 } } },
           { "当前组合有功费率4电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x04,0x00 } } },
           { "当前组合有功费率5电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x05,0x00 } } },
           { "当前组合有功费率6电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x06,0x00 } } },
           { "当前组合有功费率7电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x07,0x00 } } },
           { "当前组合有功费率8电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x08,0x00 } } },

           { "上1结算日组合有功总电能",  new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x00,0x01 } } },
           { "上1结算日组合有功费率1电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x01,0x01 } } },
           { "上1结算日组合有功费率2电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x02,0x01 } } },
           { "上1结算日组合有功费率3电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x03,0x01 } } },
           { "上1结算日组合有功费率4电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x04,0x01 } } },
           { "上1结算日组合有功费率5电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x05,0x01 } } },
           { "上1结算日组合有功费率6电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x06,0x01 } } },
           { "上1结算日组合有功费率7电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x07,0x01 } } },
           { "上1结算日组合有功费率8电能", new DLT645DetectionItem(){ ByteCount=4, DecimalPlaces =2, FunctionCode=new List<byte>{0x00,0x00,0x08,0x01 } } },

            //电气量
           { "A相电压",new DLT645DetectionItem(){ ByteCount=2, DecimalPlaces =1, FunctionCode=new List<byte>{0x02,0x01,0x01,0x00 } }},
           { "B相电压",new DLT645DetectionItem(){ ByteCount=2, DecimalPlaces =1, FunctionCode=new List<byte>{0x02,0x01,0x02,0x00 } }},
           { "C相电压",new DLT645DetectionItem(){ ByteCount=2, DecimalPlaces =1, FunctionCode=new List<byte>{0x02,0x01,0x03,0x00 } }},
           { "A相电流",new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =3, FunctionCode=new List<byte>{0x02,0x02,0x01,0x00 } }},
           { "B相电流",new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =3, FunctionCode=new List<byte>{0x02,0x02,0x02,0x00 } }},
           { "C相电流",new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =3, FunctionCode=new List<byte>{0x02,0x02,0x03,0x00 } }},
           { "瞬时总有功功率", new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =4, FunctionCode=new List<byte>{0x02,0x03,0x00,0x00 } }},
           { "瞬时A相有功功率", new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =4, FunctionCode=new List<byte>{0x02,0x03,0x01,0x00 } }},
           { "瞬时B相有功功率", new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =4, FunctionCode=new List<byte>{0x02,0x03,0x02,0x00 } }},
           { "瞬时C相有功功率", new DLT645DetectionItem(){ ByteCount=3, DecimalPlaces =4, FunctionCode=new List<byte>{0x02,0x03,0x03,0x00 } }},
        };

        protected override bool OnScan()
        {
            // Registers are read one at a time in ListenReg order. The first read that yields no
            // value ends the scan with false, and values already written in this pass stay in
            // place.
            foreach (var r in this.ListenReg)
            {
                // Keys come from OnBeforeScan, which adds only names present in FuntionCode.
                var result = ReadPointValue(this.FuntionCode[r.Key]);
                if (!result.HasValue) return false;
                r.Value.Double = result.Value;
            }
            return true;
        }

        /// <summary>
        /// 读寄存器值
        /// </summary>
        /// <returns></returns>
        private double? ReadPointValue(DLT645DetectionItem detectionItem)
        {
            try
            {
                // A 14-byte head is read first, and byte 13 is taken as the frame's length field
                // L. L+2 then covers the data, the checksum and the end byte 0x16.
                var t = this.Comm.ReadBytes(CreateCommand(detectionItem.FunctionCode), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                {
                    Length = 14,
                    ComputeLengthFromData = (_data) => _data[13] + 2,
                });
                if (t == null) return null;
                // Skips the 14-byte head and the four echoed identifier bytes, then keeps
                // ByteCount data bytes.
                var ret = t.Skip(18).Take(detectionItem.ByteCount).ToList();

                string decimalStr = "";
                // Bytes arrive low byte first with 0x33 added to each. Walking them in reverse and
                // subtracting 0x33 gives BCD digits, high digits first: current bytes 0x89 0x67
                // 0x33 become 00 34 56, which gives "003456".
                for (int i = 0; i < ret.Count; i++)
                    decimalStr += string.Format("{0:X2}", ret[detectionItem.ByteCount - i - 1] - 0x33);

                // With "003456" and 3 decimal places, the point goes 3 characters from the end,
                // giving "003.456" and 3.456. Voltage bytes 0x55 0x55 give "2222" and 222.2.
                string pointDecimal = decimalStr.Insert(decimalStr.Length - detectionItem.DecimalPlaces, ".");
                return double.Parse(pointDecimal, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            // Any failure, including a reply shorter than ByteCount, ends here as null.
            return null;
        }

        /// <summary>
        /// 创建读取命令
        /// </summary>
        /// <returns></returns>
        private List<byte> CreateCommand(List<byte> functioncode)
        {
            List<byte> buffer = new List<byte>();
            buffer.Add(0x68);
            for (int i = 0; i < this.MeterAddress.Length; i += 2)
            {
                // Expects exactly 12 hex digits, which both constructors ensure. Pairs are taken
                // from the end, so 000000000001 is sent low byte first as 01 00 00 00 00 00.
                buffer.Add(Convert.ToByte(this.MeterAddress.Substring(12 - i - 2, 2), 16));
            }
            buffer.Add(0x68);
            // Control code 0x11 requests a data read, followed by a data length of 4 for the
            // identifier.
            buffer.Add(0x11);
            buffer.Add(0x04);
            List<byte> fc = new List<byte>();
            // The identifier is sent low byte first with 0x33 added: A-phase voltage 02 01 01 00
            // becomes 33 34 34 35.
            foreach (var item in Enumerable.Reverse(functioncode))
                fc.Add((byte)(item + 0x33));
            buffer.AddRange(fc);

            // The checksum from buffer.CheckSum() over the bytes so far is appended before the end
            // byte 0x16.
            var sum = buffer.CheckSum();
            buffer.Add(sum);
            buffer.Add(0x16);
            return buffer;
        }

        public override bool OnBeforeScan(List<string> regNames)
        {
            // The base gets an empty list, so only the names accepted below become listened
            // registers.
            base.OnBeforeScan(new List<string>());
            foreach (var reg in regNames)
            {
                // Names missing from FuntionCode are dropped without an error, and the method
                // still returns true.
                if (this.FuntionCode.ContainsKey(reg))
                {
                    // Address 0 and an empty RegArea are used because reads look up the identifier
                    // by register name, not by address.
                    var reginfo = new RegInfo(this, reg, new SCADA.RegArea(), address: 0)
                    {
                        Comment = new SCADA.Drive.RegAnnotation() { Annotation = reg, ViewType = SCADA.Drive.RegViewType.Double }
                    };
                    AddVarToListenReg(reg, reginfo);
                }
            }
            return true;
        }

        public override Dictionary<string, RegInfo> GetRegisters(string regNameRange)
        {
            // Only a single known name is accepted; anything else, including a range, returns
            // null.
            if (this.FuntionCode.ContainsKey(regNameRange))
            {
                var regs = new Dictionary<string, RegInfo>();
                var reginfo = new RegInfo(this, regNameRange, new SCADA.RegArea(), address: 0)
                {
                    Comment = new SCADA.Drive.RegAnnotation() { Annotation = regNameRange }
                };
                regs.Add(regNameRange, reginfo);
                return regs;
            }
            return null;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            return base.ReadNReg(regName, length);
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            return null;
        }

        /// <summary>
        /// Frames are built and sent by CreateCommand and ReadPointValue instead of a command
        /// object.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return null;
        }
    }

    /// <summary>
    /// Describes one readable meter value: its identifier, its size in BCD bytes and where the
    /// decimal point goes.
    /// </summary>
    class DLT645DetectionItem
    {
        /// <summary>
        /// Count of digits placed after the decimal point when the BCD string is parsed.
        /// </summary>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Number of data bytes following the identifier in the reply; each byte holds two digits.
        /// </summary>
        public int ByteCount { get; set; }

        /// <summary>
        /// Four identifier bytes, written high byte first and reversed when sent.
        /// </summary>
        public List<byte> FunctionCode { get; set; }
    }
}
