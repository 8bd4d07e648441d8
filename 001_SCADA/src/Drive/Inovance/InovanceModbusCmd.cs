/*
 * Converts an FX-style command for an Inovance PLC into a Modbus RTU frame. Encoding maps the area
 * name through HuModbusAddress to an FX address type, a Modbus area and a translated address. It
 * then builds a ModbusRtuCmd from them and caches the bytes it returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SCADA.Drive.Mitsubishi.FX;
using SCADA.Drive.Modbus;

namespace SCADA.Drive.Inovance
{
    internal class InovanceModbusCmd : BaseCmd
    {
        /// <summary>
        /// The FX operation chosen by the driver; Encoding uses it to choose between read, plain
        /// write and force on/off.
        /// </summary>
        internal FxCommandConst fxCommand { get; set; }
        internal InovanceType InovanceType { get; set; }
        public override List<byte> Encoding()
        {
            // Bytes are built once; later calls return the cached SendByte, so changes made to the
            // command after the first call are not encoded.
            if (this.IsCoded)
            {
                return this.SendByte;
            }
            // Throws KeyNotFoundException when the area name has no AreaKeys entry.
            FxAddressType fxAddressType = HuModbusAddress.AreaKeys[RegArea.AreaName];
            var fxarea = HuModbusAddress.FxModbusAreaMap[fxAddressType];
            // The Modbus area is a fresh copy of the table entry, so the static RegArea in
            // FxModbusAreaMap is not handed to the Modbus command.
            ModbusRtuCmd modbus = new ModbusRtuCmd
            {
                DeviceAddress = this.DeviceAddress,
                RegArea = new RegArea()
                {
                    AreaName = fxarea.AreaName,
                    AreaDescription = fxarea.AreaDescription,
                    AddressWidth = fxarea.AddressWidth,
                    RegDataType = fxarea.RegDataType,
                    OnceReadCnt = fxarea.OnceReadCnt,
                    TowByteSeq = fxarea.TowByteSeq,
                    FourByteSeq = fxarea.FourByteSeq,
                    OCTByteSeq = fxarea.OCTByteSeq,
                    AddressType = fxarea.AddressType
                },
                DataDirect = fxCommand == FxCommandConst.FxCmdRead ? DataDirect.Read : DataDirect.Write,
                DataLength = this.DataLength,
                Address = HuModbusAddress.GetModbusAddress(this.InovanceType, fxAddressType, this.Address),
            };
         
            //变更为Fx中的寄存器解析方式
            this.RegArea.TowByteSeq = fxarea.TowByteSeq;
            // From here on this command's own RegArea carries the Modbus byte orders, replacing
            // whatever the PLC-side area held.
            this.RegArea.FourByteSeq = fxarea.FourByteSeq;
            this.RegArea.OCTByteSeq = fxarea.OCTByteSeq;
          

            if (this.DataDirect == DataDirect.Write)
            {
                // A force on or off sends one coil value, 1 or 0, whatever WriteParams holds.
                if (fxCommand == FxCommandConst.FxCmdForceOn || fxCommand == FxCommandConst.FxCmdForceOff)
                {
                    modbus.ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
                    modbus.WriteParams = new List<int> { fxCommand == FxCommandConst.FxCmdForceOn ? 1 : 0 };
                }
                else
                {
                    if (fxarea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        modbus.WriteParams = this.WriteParams;
                    }

                }

                // The Modbus area decides coil or register writes. For a word area the values are
                // set to this command's WriteParams, which also replaces a force value set above.
                if (fxarea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    modbus.ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
                }
                else
                {
                    modbus.ModbusCmdCode = ModbusCmdCode.WriteMultipleRegister;
         
                    modbus.WriteParams = this.WriteParams;
                }
            }


            this.SendByte = modbus.Encoding();
            this.IsCoded = true;
            return this.SendByte;
        }
    }
}
