/*
 * Adds the H3U in RTU and TCP forms on top of the H2U Modbus drivers. Both classes set
 * InovanceType to H3U, which makes InovanceModbusCmd translate addresses with the H3U table. Their
 * (IComm, int) constructors register R and SD areas, each once as 16-bit words and once as single
 * bits. The port-name constructors set only CodeType and InovanceType and add no areas.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Mitsubishi.FX;

namespace SCADA.Drive.Inovance
{
    [DisplayName("汇川 H3U(ModbusRtu)")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H3U 使用PLC上自带的以太网口")]
    public class H3UModbusRtu : H2UModbusRtu
    {
        public H3UModbusRtu(string portName) : base(portName)
        {
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H3U;
        }
        /// <summary>
        /// The base constructor sets TargetDevice to "H2U" first; the assignment here runs after it
        /// and replaces it.
        /// </summary>
        public H3UModbusRtu(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "H3U";
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H3U;
            // Word view of R. Through AreaKeys and FxModbusAreaMap it becomes Modbus holding
            // registers at 0x3000 plus the number, e.g. R10 → 0x300A. One read holds at most
            // MaxPackageWordLength registers.
            RegAreas.Add(new RegArea
            {
                AreaName = "R",
                AreaDescription = "扩展寄存器(R)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength,
                RegSample = "R1~10",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            // Bit view of R under the same area name. MixHex addresses such as R0.0~0.F name bits
            // 0–F of a word, so a read may cover 16 bits for each word of the package limit.
            // Single-value writes here go to WriteBit.
            RegAreas.Add(new RegArea
            {
                AreaName = "R",
                AreaDescription = "扩展寄存器(R)位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength * 16,
                RegSample = "R0.0~0.F",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            // SD word view, mapped to holding registers at 0x2400 plus the number.
            // GetModbusAddress resolves H3U SD numbers only from 0 to 1023 and throws for larger
            // ones.
            RegAreas.Add(new RegArea
            {
                AreaName = "SD",
                AreaDescription = "系统寄存器(SD)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength,
                RegSample = "SD1~10",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            // SD bit view, addressed word.bit like the R bit view, with 16 bits per word of the
            // package limit.
            RegAreas.Add(new RegArea
            {
                AreaName = "SD",
                AreaDescription = "系统寄存器(SD)位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength * 16,
                RegSample = "SD0.0~0.F",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
        }
    }
    /// <summary>
    /// TCP form of the H3U driver; takes the per-instance counter and the TCP send from
    /// H2UModbusTcp.
    /// </summary>
    [DisplayName("汇川 H3U(ModbusTcp)")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H3U 使用PLC上自带的以太网口")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class H3UModbusTcp : H2UModbusTcp
    {
        public H3UModbusTcp(string portName) : base(portName)
        {
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H3U;
        }
        public H3UModbusTcp(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// Registers the same four areas as H3UModbusRtu; both lists need the same edits to keep
        /// the RTU and TCP forms alike.
        /// </summary>
        public H3UModbusTcp(IComm CommWay, int Address) : base(CommWay, Address)
        {
            // Replaces the "H2U" that the H2UModbusTcp constructor set just before.
            this.TargetDevice = "H3U";
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H3U;
            RegAreas.Add(new RegArea
            {
                AreaName = "R",
                AreaDescription = "扩展寄存器(R)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength,
                RegSample = "R1~10",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "R",
                AreaDescription = "扩展寄存器(R)位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength * 16,
                RegSample = "R0.0~0.F",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "SD",
                AreaDescription = "系统寄存器(SD)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength,
                RegSample = "SD1~10",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "SD",
                AreaDescription = "系统寄存器(SD)位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength * 16,
                RegSample = "SD0.0~0.F",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
        }
    }
}
