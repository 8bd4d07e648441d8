/*
 * Adds the H5U in RTU and TCP forms on top of the H2U Modbus drivers. Setting InovanceType to H5U
 * selects the H5U address table. The (IComm, int) constructors register a B bit area plus word and
 * bit views of R; no SD area is added here. The port-name constructors set only CodeType and
 * InovanceType and add no areas.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Mitsubishi.FX;

namespace SCADA.Drive.Inovance
{
    [DisplayName("汇川 H5U(ModbusRtu)")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H5U 使用PLC上自带的以太网口")]
    public class H5UModbusRtu : H2UModbusRtu
    {
        public H5UModbusRtu(string portName) : base(portName)
        {
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H5U;
        }
        /// <summary>
        /// The base constructor sets TargetDevice to "H2U"; this constructor body runs later and
        /// sets "H5U".
        /// </summary>
        public H5UModbusRtu(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "H5U";
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H5U;
            // B is a plain decimal bit area (B1, B2, …), not word.bit. It maps to Modbus coils at
            // 0x3000 plus the number, e.g. B5 → 0x3005.
            RegAreas.Add(new RegArea
            {
                AreaName = "B",
                AreaDescription = "B寄存器",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.DEC,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength * 16,
                RegSample = "B1~10",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
            // R words use the same 0x3000 offset on the H5U, so R5 and B5 both give 0x3005, but R
            // goes to holding registers and B to coils.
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
            // Bit view of R, addressed word.bit. One read covers 16 bits for each word of the
            // package limit, and single-value writes go to WriteBit.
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
        }
    }
    /// <summary>
    /// TCP form of the H5U driver; takes the transport and counter from H2UModbusTcp.
    /// </summary>
    [DisplayName("汇川 H5U(ModbusTcp)")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H5U 使用PLC上自带的以太网口")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class H5UModbusTcp : H2UModbusTcp
    {
        public H5UModbusTcp(string portName) : base(portName)
        {
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H5U;
        }
        public H5UModbusTcp(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// Registers the same three areas as H5UModbusRtu; both lists need the same edits to keep
        /// the two forms alike.
        /// </summary>
        public H5UModbusTcp(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "H5U";
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H5U;
            RegAreas.Add(new RegArea
            {
                AreaName = "B",
                AreaDescription = "B寄存器",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.DEC,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = this.MaxPackageWordLength * 16,
                RegSample = "B1~10",
                RegRanges = new List<RegRange> { new RegRange(0, 32767) }
            });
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
        }
    }
}
