/*
 * Translates WEINVIEW HMI area names into Modbus areas and addresses. LB becomes coils and both LW
 * and RW become holding registers with AB byte order and CDAB word order. GetHMIAddress moves RW
 * past the LW block.
 */
using System.Collections.Generic;

namespace SCADA.Drive.WEINVIEW
{
    /// <summary>
    /// 威纶通触摸屏 Modbus 服务器的地址表:LB 为线圈(0x),LW 为保持寄存器 4x 0~9999,RW 为 4x 10000 起
    /// </summary>
    internal static class WeiNViewAddress
    {
        /// <summary>
        /// The RegArea objects are static and shared, so changing one changes it for every caller
        /// that looks it up.
        /// </summary>
        internal static Dictionary<string, RegArea> HMIAreaMap = new Dictionary<string, RegArea>
        {
            { "LB", new RegArea { AreaName = "C", AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit } },
            { "LW", new RegArea { AreaName = "HR", AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB } },
            { "RW", new RegArea { AreaName = "HR", AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB } },
        };

        internal static int GetHMIAddress(string areaName, int address)
        {
            // RW5 maps to holding register 10005 while LW5 stays 5; every other area name passes
            // through unchanged.
            return areaName == "RW" ? 10000 + address : address;
        }
    }
}
