/*
 * Translates FX-style addresses of Inovance H2U, H3U and H5U PLCs into Modbus addresses and areas.
 * AreaKeys turns an area name into an FxAddressType. InovanceAddressShift gives, per model and
 * type, the address ranges and the offset to add. FxModbusAreaMap says whether that type is read
 * as coils or holding registers, with what batch size and byte order. InovanceModbusCmd.Encoding
 * walks these tables in that order for each command, and all three are static and shared by every
 * driver instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SCADA.Drive.Mitsubishi.FX;

namespace SCADA.Drive.Inovance
{
    /// <summary>
    /// AreaKeys is the entry point: Encoding indexes it with the command's area name, so any area a
    /// driver registers needs an entry here or the lookup throws. In FxModbusAreaMap every bit type
    /// reads as coils, up to 1600 per request. Every word type reads as holding registers, up to
    /// 120 per request, with AB word order and CDAB for 32-bit values. The model tables differ: H2U
    /// has no R, SD or B entry, H3U adds R and SD, H5U adds R and B.
    /// </summary>
    internal class HuModbusAddress
    {
        /// <summary>
        /// Scans the ranges for the model and type and returns offset plus address for the range
        /// that contains the address, bounds inclusive. Example: H2U, RD, 8000 lies outside 0–3071
        /// but inside 8000–8256, giving 0xB000 + 8000 = 53056. A model or type absent from the
        /// table makes the dictionary indexer throw KeyNotFoundException before any range is
        /// checked.
        /// </summary>
        internal static int GetModbusAddress(InovanceType inovanceType, FxAddressType addressType, int address)
        {
            // Only H2U RD has two ranges (0–3071 at offset 0 and 8000–8256 at 0xB000); every other
            // entry has one. No ranges overlap, so the scan order cannot change the result.
            foreach (var item in InovanceAddressShift[inovanceType][addressType])
            {
                // Both bounds count: for H3U GX, 1023 maps to 0xE000 + 1023, while 1024 matches
                // nothing and falls through to the exception.
                if (item.Key.Min <= address && item.Key.Max >= address)
                {
                    // The sum is not range-checked; for H5U GX 4095 it gives 0xE000 + 0x0FFF =
                    // 0xEFFF.
                    return item.Value + address;
                }
            }
            // The message names only the model, not the area or the address that failed.
            throw new Exception(string.Format("{0} 地址没有找到", inovanceType));
        }




        /// <summary>
        /// PLC 区域名对应地址表的键(按 H2U/H3U/H5U Modbus 地址表:X F800,Y FC00,M 0,S E000,T F000,C F400,D 0,R 3000,SD 2400,B 3000)
        /// </summary>
        internal static Dictionary<string, FxAddressType> AreaKeys = new Dictionary<string, FxAddressType>
        {
            { "X", FxAddressType.GY }, { "Y", FxAddressType.GM }, { "M", FxAddressType.RD }, { "S", FxAddressType.GX },
            { "T", FxAddressType.GT }, { "C", FxAddressType.RT }, { "D", FxAddressType.RC }, { "TC", FxAddressType.GC },
            { "CC", FxAddressType.RTV }, { "R", FxAddressType.R }, { "SD", FxAddressType.SD }, { "B", FxAddressType.B }
        };

        /// <summary>
        /// 汇川PLC地址偏移量对应表
        /// </summary>
        internal static Dictionary<InovanceType, Dictionary<FxAddressType, Dictionary<RegRange, int>>> InovanceAddressShift = new Dictionary<InovanceType, Dictionary<FxAddressType, Dictionary<RegRange, int>>> {
            { InovanceType.H2U,new Dictionary<FxAddressType,Dictionary<RegRange,int>>{   //H2U参考汇川 2u连接手册.pdf
                { FxAddressType.GX,new Dictionary<RegRange,int>{
                    {new RegRange(0,1000),0xE000}
                }},
                { FxAddressType.GY,new Dictionary<RegRange,int>{
                    {new RegRange(0,255),0xf800}
                }},
                { FxAddressType.GM,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xFC00}
                }},
                { FxAddressType.GT,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF000}
                }},
                { FxAddressType.GC,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF000}
                }},
                { FxAddressType.RD,new Dictionary<RegRange,int>{
                     {new RegRange(0,3071),0},
                     {new RegRange(8000,8256),0xB000}
                }},
                { FxAddressType.RT,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF400}
                }},
                { FxAddressType.RTV,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF400}
                }},
                { FxAddressType.RC,new Dictionary<RegRange,int>{
                     {new RegRange(0,8255),0},
                }}
            }},
            { InovanceType.H3U,new Dictionary<FxAddressType,Dictionary<RegRange,int>>{//H3U参考汇川 3u连接手册.pdf
                { FxAddressType.GX,new Dictionary<RegRange,int>{
                    {new RegRange(0,1023),0xE000}
                }},
                { FxAddressType.GY,new Dictionary<RegRange,int>{
                    {new RegRange(0,1023),0xf800}
                }},
                { FxAddressType.GM,new Dictionary<RegRange,int>{
                     {new RegRange(0,1023),0xFc00}
                }},
                { FxAddressType.GT,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF000}
                }},
                { FxAddressType.GC,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF000}
                }},
                { FxAddressType.RD,new Dictionary<RegRange,int>{
                     {new RegRange(0,7999),0}
                }},
                { FxAddressType.RT,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF400}
                }},
                { FxAddressType.RTV,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF400}
                }},
                { FxAddressType.RC,new Dictionary<RegRange,int>{
                     {new RegRange(0,9215),0},
                }},
                { FxAddressType.R,new Dictionary<RegRange,int>{
                     {new RegRange(0,32767),0x3000},
                }},
                { FxAddressType.SD,new Dictionary<RegRange,int>{
                     {new RegRange(0,1023),0x2400},
                }}
            }},
            { InovanceType.H5U,new Dictionary<FxAddressType,Dictionary<RegRange,int>>{   //H5U参考汇川 5u连接手册.pdf
                { FxAddressType.GX,new Dictionary<RegRange,int>{
                    {new RegRange(0,4095),0xE000}
                }},
                { FxAddressType.GY,new Dictionary<RegRange,int>{
                    {new RegRange(0,1023),0xF800}
                }},
                { FxAddressType.GM,new Dictionary<RegRange,int>{
                     {new RegRange(0,1023),0xFC00}
                }},
                { FxAddressType.GT,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF000}
                }},
                { FxAddressType.GC,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF000}
                }},
                { FxAddressType.RD,new Dictionary<RegRange,int>{
                     {new RegRange(0,7999),0}
                }},
                { FxAddressType.RT,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF400}
                }},
                { FxAddressType.RTV,new Dictionary<RegRange,int>{
                     {new RegRange(0,255),0xF400}
                }},
                { FxAddressType.RC,new Dictionary<RegRange,int>{
                     {new RegRange(0,7999),0},
                }},
                { FxAddressType.R,new Dictionary<RegRange,int>{
                     {new RegRange(0,32767),0x3000},
                }},
                { FxAddressType.B,new Dictionary<RegRange,int>{
                     {new RegRange(0,32767),0x3000},
                }}
            }}
        };
        /// <summary>
        /// Fx地址
        /// </summary>
        internal static Dictionary<FxAddressType, RegArea> FxModbusAreaMap = new Dictionary<FxAddressType, RegArea>
        {
            { FxAddressType.RD,new RegArea{
                    AreaName="C",AreaDescription="01 Read Coils (0x)",
                    AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600,  RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.GX,new RegArea{
                    AreaName="C",AreaDescription="01 Read Coils (0x)",
                     AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600, RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.RT,new RegArea{
                     AreaName="C",AreaDescription="01 Read Coils (0x)",
                      AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600, RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.RTV,new RegArea{
                     AreaName="HR",AreaDescription="03 Read Holding Register(4x)",
                       AddressWidth = AddressWidth.AddressLayoutInt16,RegDataType = RegDataType.Word,
                     OnceReadCnt = 120,
                     TowByteSeq = TowByteSeq.AB,FourByteSeq = FourByteSeq.CDAB,OCTByteSeq = OCTByteSeq.ABCDEFGH,
                     RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.GT,new RegArea{
                     AreaName="C",AreaDescription="01 Read Coils (0x)",
                       AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600,  RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.GC,new RegArea{
                     AreaName="HR",AreaDescription="03 Read Holding Register(4x)",
                       AddressWidth = AddressWidth.AddressLayoutInt16,RegDataType = RegDataType.Word,
                     OnceReadCnt = 120,
                     TowByteSeq = TowByteSeq.AB,FourByteSeq = FourByteSeq.CDAB,OCTByteSeq = OCTByteSeq.ABCDEFGH,
                     RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.GY,new RegArea{
                     AreaName="C",AreaDescription="01 Read Coils (0x)",
                      AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600, RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.GM,new RegArea{
                     AreaName="C",AreaDescription="01 Read Coils (0x)",
                      AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600, RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.RC,new RegArea{
                     AreaName="HR",AreaDescription="03 Read Holding Register(4x)",
                      AddressWidth = AddressWidth.AddressLayoutInt16,RegDataType = RegDataType.Word,
                     OnceReadCnt = 120,
                     TowByteSeq = TowByteSeq.AB,FourByteSeq = FourByteSeq.CDAB,OCTByteSeq = OCTByteSeq.ABCDEFGH,
                     RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.B,new RegArea{
                    AreaName="C",AreaDescription="01 Read Coils (0x)",
                    AddressWidth = AddressWidth.AddressLayoutBit,RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1600, RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.SD,new RegArea{
                     AreaName="HR",AreaDescription="03 Read Holding Register(4x)",
                     AddressWidth = AddressWidth.AddressLayoutInt16,RegDataType = RegDataType.Word,
                     OnceReadCnt = 120,
                     TowByteSeq = TowByteSeq.AB,FourByteSeq = FourByteSeq.CDAB,OCTByteSeq = OCTByteSeq.ABCDEFGH,
                     RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }},
                { FxAddressType.R,new RegArea{
                     AreaName="HR",AreaDescription="03 Read Holding Register(4x)",
                     AddressWidth = AddressWidth.AddressLayoutInt16,RegDataType = RegDataType.Word,
                     OnceReadCnt = 120,
                     TowByteSeq = TowByteSeq.AB,FourByteSeq = FourByteSeq.CDAB,OCTByteSeq = OCTByteSeq.ABCDEFGH,
                     RegRanges= new List<RegRange>{ new RegRange(0,65535) }
                }}
        };
    }
}
