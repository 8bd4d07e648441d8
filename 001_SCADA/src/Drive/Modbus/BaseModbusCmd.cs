/*
 * Adds Modbus state to a command: the command code chosen by the write path, and the rule that
 * turns an area into the function-code byte sent in the frame.
 */
using System;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Modbus
{
    public abstract class BaseModbusCmd : BaseCmd
    {
        public bool IsFiveBitAddress { get; set; }
        internal ModbusCmdCode ModbusCmdCode = ModbusCmdCode.ReadMultipleHoldRegister;

        #region modbus命令编码中包含的代号 主要区分C,DI HR 以及功能码中的R IR

        /// <summary>
        /// For reads, the numeric names 0, 1, 3 and 4 map to C, DI, IR and HR; any other name
        /// containing a digit throws; letter names are parsed as ModbusAddressType; and names that
        /// fail to parse, such as LED, fall back to ModbusCmdCode, as all writes do.
        /// </summary>
        internal byte GetModbusFuctionCode()
        {
            if (DataDirect == DataDirect.Read)
            {
                ModbusAddressType addressType;
                if (Regex.IsMatch(RegArea.AreaName, @"\d"))
                {
                    if (RegArea.AreaName == "0")
                        addressType = ModbusAddressType.C;
                    else if (RegArea.AreaName == "1")
                        addressType = ModbusAddressType.DI;
                    else if (RegArea.AreaName == "3")
                        addressType = ModbusAddressType.IR;
                    else if (RegArea.AreaName == "4")
                        addressType = ModbusAddressType.HR;
                    else
                        throw new Exception("Modbus 地址不正确");
                }
                else if (!Enum.TryParse(RegArea.AreaName, out addressType))
                {
                    return (byte)ModbusCmdCode;
                }
                return (byte)addressType;
            }
            return (byte)ModbusCmdCode;
        }

        #endregion modbus命令编码中包含的代号 主要区分C,DI HR 以及功能码中的R IR
    }
}
