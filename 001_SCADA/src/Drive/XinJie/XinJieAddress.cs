/*
 * Translates XD/XL device numbers into flat Modbus addresses and supplies the Modbus area settings
 * used to reach them. GetXinJieAddress looks up the model and device kind in XinJieAddressShift,
 * finds the range that holds the number, and adds the offset inside that range to the range's
 * base. XinJieAreaMap gives each device kind the RegArea a command uses: bit kinds go to the coil
 * area and word kinds to the holding-register area. The CreateCmd methods of the XinJie drivers
 * parse the area name into XinJieAddressType and then index both tables, so both must hold every
 * kind a tag can use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.XinJie
{
    /// <summary>
    /// Both tables are static fields filled once when the class is first touched. Nothing in this
    /// class modifies them afterwards, so every driver instance and every thread reads the same
    /// dictionaries and the same RegArea objects.
    /// </summary>
    public static class XinJieAddress
    {
        /// <summary>
        /// Returns the flat Modbus address for one device number. xinJieTypes selects the model
        /// table, addressType the device kind, and address is the number the caller has already
        /// parsed. A model or kind missing from XinJieAddressShift throws KeyNotFoundException from
        /// the dictionary indexer before any range is tried. Only XD has a table here, so any other
        /// XinJieTypes value fails at that first lookup. A number outside every listed range for
        /// the kind falls through to the exception at the end.
        /// </summary>
        internal static int GetXinJieAddress(XinJieTypes xinJieTypes,XinJieAddressType addressType,int address)
        {
            // Each kind holds one or more inclusive ranges keyed by RegRange, with the Modbus
            // address of the range's first element as the value. The dictionary is only
            // enumerated, never looked up by key, so RegRange equality plays no part. The first
            // range containing the number wins. Because the ranges listed for each kind do not
            // overlap, enumeration order cannot change the result.
            foreach(var rang in XinJieAddressShift[xinJieTypes][addressType])
            {
                // Both bounds are inclusive. For X, the first range 0..64 accepts 65 numbers, and
                // 65 through 4095 lies between ranges and matches nothing. For ID, 100 through
                // 9999 is likewise outside every range.
                if(rang.Key.Min<=address && rang.Key.Max >= address)
                {
                    // The result is the range's base plus the distance from the range start. X4100
                    // falls in 4096..5119, whose base is 0x5000 + 0x0100 = 0x5100, so it maps to
                    // 0x5100 + 4 = 0x5104. ID10005 falls in 10000..11600 with the same base and
                    // gives 0x5105. These numbers coincide, but X is reached through the coil area
                    // and ID through the holding-register area of XinJieAreaMap. D100 gives 0 +
                    // 100 = 100.
                    return rang.Value+ (address - rang.Key.Min);
                }
            }
            // Reached when no range of the chosen kind contains the number, for example X70 or
            // HD6144. The plain Exception carries a fixed message and is not caught here, so the
            // CreateCmd that asked for the address fails for that tag and no command is built.
            throw new Exception("信捷 地址没有找到");
        }

        /// <summary>
        /// Nested as model, then device kind, then inclusive device-number ranges mapped to the
        /// Modbus address of each range's first element. Each base is written as a block start plus
        /// an offset, and the sum is what GetXinJieAddress adds to. Bit kinds and word kinds may
        /// share numbers, such as M and D both starting at 0, because XinJieAreaMap sends them
        /// through different Modbus areas. A new kind needs a XinJieAddressType member, an entry
        /// here and an entry in XinJieAreaMap, or CreateCmd throws for it.
        /// </summary>
        internal static Dictionary<XinJieTypes, Dictionary<XinJieAddressType, Dictionary<RegRange, int>>> XinJieAddressShift = new Dictionary<XinJieTypes, Dictionary<XinJieAddressType, Dictionary<RegRange, int>>>()
        {
            [XinJieTypes.XD] = new Dictionary<XinJieAddressType, Dictionary<RegRange, int>>
            {
                //M：连续范围  ：0～20479
                [XinJieAddressType.M] = new Dictionary<RegRange, int> { { new RegRange (0, 20479), 0x0000 + 0x0000 } },
                //X：标准机种连续范围  ：X000～X037, 扩展机种连续范围 ：X0000～X0017, X4000～X4037
                [XinJieAddressType.X] = new Dictionary<RegRange, int>
                {
                    [new RegRange(0, 64)] = 0x5000 + 0x0000,
                    [new RegRange(4096, 4096 + 1023)] = 0x5000 + 0x0100,
                    [new RegRange(8192, 8192 + 127)] = 0x5000 + 0x08D0,
                    [new RegRange(12288, 12288 + 63)] = 0x5000 + 0x0BF0,
                },
                //Y;标准机种连续范围  ：Y000～Y037,扩展机种连续范围 ：Y0000～Y0017, Y4000～Y4037
                [XinJieAddressType.Y] = new Dictionary<RegRange, int>
                {
                    [new RegRange(0, 64)] = 0x6000 + 0x0000,
                    [new RegRange(4096, 4096 + 1023)] = 0x6000 + 0x0100,
                    [new RegRange(8192, 8192 + 127)] = 0x6000 + 0x08D0,
                    [new RegRange(12288, 12288 + 63)] = 0x6000 + 0x0BF0,
                },
                //S:连续范围  ：0～7999
                [XinJieAddressType.S] = new Dictionary<RegRange, int> { { new RegRange(0, 7999), 0x7000 + 0x0000 } },
                //SM: 连续范围 ：0～4095
                [XinJieAddressType.SM] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0x9000 + 0x0000 } },
                //T:连续范围 ：0～4095
                [XinJieAddressType.T] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0xA000 + 0x0000 } }, //0xA000 ~ 0xAFFF
                //C: 连续范围 ：0～4095
                [XinJieAddressType.C] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0xB000 + 0x0000 } }, //0xB000 ~ 0xBFFF

                //ET: 连续范围 ：0～39
                [XinJieAddressType.ET] = new Dictionary<RegRange, int> { { new RegRange(0, 39), 0xC000 + 0x0000 } },
                //SEM:连续范围  ：0～127
                [XinJieAddressType.SEM] = new Dictionary<RegRange, int> { { new RegRange(0, 127), 0xC000 + 0x0080 } },
                //HM:连续范围  ：0～6143
                [XinJieAddressType.HM] = new Dictionary<RegRange, int> { { new RegRange(0, 6143), 0xC000 + 0x0100 } },
                //HS:连续范围  ：0～999
                [XinJieAddressType.HS] = new Dictionary<RegRange, int> { { new RegRange(0, 999), 0xC000 + 0x1900 } },
                //HT:连续范围  ：0～1023
                [XinJieAddressType.HT] = new Dictionary<RegRange, int> { { new RegRange(0, 1023), 0xC000 + 0x2100 } },
                //HC:连续范围  ：0～1023
                [XinJieAddressType.HC] = new Dictionary<RegRange, int> { { new RegRange(0, 1023), 0xC000 + 0x2500 } },
                //HSC:连续范围  ：0～39
                [XinJieAddressType.HSC] = new Dictionary<RegRange, int> { { new RegRange(0, 39), 0xC000 + 0x2900 } },
                //D:连续范围  ：0～20479
                
                [XinJieAddressType.D] = new Dictionary<RegRange, int> { { new RegRange(0, 20479), 0x0000 + 0x0000 } },
                //ID: 标准机种连续范围 ：ID000～ID099,扩展机种连续范围 ：ID000～ID009, ID1000～ID1160, ID2000～ID2019, ID3000～ID3009
                [XinJieAddressType.ID] = new Dictionary<RegRange, int>
                {
                    {new RegRange(0, 99), 0x5000 + 0x0000 },
                    {new RegRange(10000, 10000 + 1600), 0x5000 + 0x0100 },
                    {new RegRange(20000, 20000 + 199), 0x5000 + 0x08D0 },
                    {new RegRange(30000, 30000 + 99), 0x5000 + 0x0BF0 },
                },
                //QD: 标准机种连续范围 ：QD000～QD099,扩展机种连续范围 ：QD000～QD009, QD1000～QD1160, QD2000～QD2019, QD3000～QD3009
                [XinJieAddressType.QD] = new Dictionary<RegRange, int>
                {
                    {new RegRange(0, 99), 0x6000 + 0x0000 },
                    {new RegRange(10000, 10000 + 1600), 0x6000 + 0x0100 },
                    {new RegRange(20000, 20000 + 199), 0x6000 + 0x08D0 },
                    {new RegRange(30000, 30000 + 99), 0x6000 + 0x0BF0 },
                },

                //SD 连续范围  ：0～4095
                [XinJieAddressType.SD] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0x7000 + 0x0000 } },//0x7000 ~ 0x7FFF
                //TD 连续范围  ：0～4095
                [XinJieAddressType.TD] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0x8000 + 0x0000 } }, //0x8000 ~ 0x8FFF
                //CD 连续范围  ：0～4095
                [XinJieAddressType.CD] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0x9000 + 0x0000 } }, //0x9000 ~ 0x9FFF
                //ETD 连续范围  ：0～4095
                [XinJieAddressType.ETD] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0xA000 + 0x0000 } },
                //HD:连续范围  ：0～6143
                [XinJieAddressType.HD] = new Dictionary<RegRange, int> { { new RegRange(0, 6143), 0xA000 + 0x0080 } },
                //HSD:连续范围  ：0～1023
                [XinJieAddressType.HSD] = new Dictionary<RegRange, int> { { new RegRange(0, 1023), 0xB880 + 0x0000 } },
                //HTD:连续范围  ：0～1023
                [XinJieAddressType.HTD] = new Dictionary<RegRange, int> { { new RegRange(0, 1023), 0xBC80 + 0x0000 } },
                //HCD:连续范围  ：0～1023
                [XinJieAddressType.HCD] = new Dictionary<RegRange, int> { { new RegRange(0, 1023), 0xC080 + 0x0000 } },
                //HSCD:连续范围  ：0～1023
                [XinJieAddressType.HSCD] = new Dictionary<RegRange, int> { { new RegRange(0, 1023), 0xC480 + 0x0000 } },


                //FD:连续范围  ：0～8191
                [XinJieAddressType.FD] = new Dictionary<RegRange, int> { { new RegRange(0, 8191), 0xC4C0 + 0x0000 } },
                //SFD:连续范围  ：0～4095
                [XinJieAddressType.SFD] = new Dictionary<RegRange, int> { { new RegRange(0, 4095), 0xE4C0 + 0x0000 } },

                //FS:连续范围  ：0～47
                [XinJieAddressType.FS] = new Dictionary<RegRange, int> { { new RegRange(0, 47), 0xF4C0 + 0x0000 } },
            }
        };
        /// <summary>
        /// Modbus area settings for each device kind. The fourteen bit kinds from M through HSC
        /// share identical coil settings: area name C, bit layout, OnceReadCnt 800, range
        /// 0..0xFFFF. The fifteen word kinds from D through FS share holding-register settings:
        /// area name HR, 16-bit layout, OnceReadCnt 50, byte orders AB, CDAB and ABCDEFGH.
        /// AddressType is not set here; CreateCmd parses the number with the driver's own RegArea.
        /// Each entry is a separate object, but CreateCmd gives that same object to every command
        /// for its kind, so a property changed on it affects all later commands for that kind.
        /// </summary>
        internal static Dictionary<XinJieAddressType, RegArea> XinJieAreaMap = new Dictionary<XinJieAddressType, RegArea>
        {
            [XinJieAddressType.M] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.X] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.Y] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },

            [XinJieAddressType.S] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.SM] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },

            [XinJieAddressType.T] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.C] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.ET] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.SEM] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HM] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HS] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HT] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HC] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HSC] = new RegArea()
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 800,
                RegRanges =  new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.D] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.ID] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.QD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.SD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },



            [XinJieAddressType.TD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.CD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.ETD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HSD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HTD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HCD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.HSCD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.FD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.SFD] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
            [XinJieAddressType.FS] = new RegArea()
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 50,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.CDAB,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegRanges = new System.Collections.Generic.List<RegRange>() { new RegRange(0x0000, 0xFFFF) }
            },
        };
    }
}
