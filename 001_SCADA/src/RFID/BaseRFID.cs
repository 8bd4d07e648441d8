/*
 * Provides an abstract RFID reader device built on BaseDevice. It fixes the binary code type and
 * declares two register areas: "ID", read as bytes, and "UserData", read as double words 32 at a
 * time. It also adds a string extension that turns address text into a register range. Subclasses
 * supply the version, ID and parameter reads.
 */
using SCADA;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SCADA.RFID
{
    public abstract class BaseRFID : BaseDevice
    {
        public abstract T ReadVersion<T>();
        public abstract string ReadID();
        public abstract T ReadParameter<T>();
        /// <summary>
        /// A null or empty address becomes device address 0; any other text must be a plain
        /// integer, or int.Parse throws.
        /// </summary>
        protected BaseRFID(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="commWay"></param>
        /// <param name="address"></param>
        public BaseRFID(IComm commWay, int address)
        {
            Comm = commWay;
            DeviceAddress = address;
            CodeType = SCADA.CodeType.Bin;
            RegAreas = new List<RegArea>
            {
                new RegArea{AreaName="ID",AreaDescription="RFID的ID号",RegDataType=RegDataType.Byte,AddressWidth=AddressWidth.AddressLayoutByte},
                new RegArea{AreaName="UserData",AreaDescription="用户数据区域",RegDataType=RegDataType.DoubleWord,AddressWidth=AddressWidth.AddressLayoutInt32,OnceReadCnt=32}
            };
        }
    }
    internal static class RFIDAEx
    {
        internal static RegRange RFIDAddrPrase(this string address)
        {
            // Only the first and last digit runs count: "10~20" gives 10..20, "5" gives 5..5, and
            // any numbers in between are ignored.
            MatchCollection matches = Regex.Matches(address, @"\d{1,}");
            if (matches.Count <= 0)
            {
                throw new Exception($"rfid读写地址设置不正确");
            }
            var addrMin = int.Parse(matches[0].Value);
            var addrMax = int.Parse(matches[matches.Count - 1].Value);
            return new RegRange(addrMin, addrMax);
        }
    }
}
