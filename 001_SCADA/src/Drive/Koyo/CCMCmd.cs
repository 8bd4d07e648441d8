/*
 * Builds a Koyo CCM request frame as ASCII text and caches it as bytes in SendByte. The frame
 * holds SOH, the device address as two hex digits, a read or write marker, an area character, a
 * four-digit hex start address and a four-digit hex length, then "00", ETB and an XOR check
 * character. The area character and the base address come from the CCMAddressType and
 * CCMAddressShift enums, looked up by the area's name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.Drive.Koyo
{
    internal class CCMCmd : BaseCmd
    {
        #region Properties

        public CodeType MessageCodeType { get; set; }

        #endregion

        #region Function

        public override List<byte> Encoding()
        {
            // A read that is already coded returns its cached bytes unchanged, while a write
            // always rebuilds the frame.
            if (this.IsCoded && this.DataDirect == SCADA.DataDirect.Read)
            {
                return this.SendByte;
            }

            string strCommand = "";
            strCommand += (char)ASCII.SOH;//SOH
            strCommand += this.DeviceAddress.ToString("X2");//DeviceAddress
            if (this.DataDirect == SCADA.DataDirect.Write)
            {
                strCommand += (char)CCMConst.FrameWrite;
            }
            else
            {
                strCommand += (char)CCMConst.FrameRead;
            }
            strCommand += ((char)(int)Enum.Parse(typeof(CCMAddressType), this.RegArea.AreaName)).ToString();

            if (this.RegArea.AddressWidth == AddressWidth.AddressLayoutInt16)
            {
                strCommand += ((int)Enum.Parse(typeof(CCMAddressShift), this.RegArea.AreaName) + this.Address).ToString("X4");
            }
            else
            {
                // For any width other than 16-bit, Address is divided by 8 using integer division
                // before the area shift is added, so Address 20 adds 2.
                strCommand += ((int)Enum.Parse(typeof(CCMAddressShift), this.RegArea.AreaName) + this.Address / 8).ToString("X4");
            }

            // DataLength is multiplied by the width's integer value before dividing by 8, so
            // nothing truncates early. With DataLength 4, a width value of 16 and a code type
            // value of 1, the field is 4*16/8*1 = 8, written "0008".
            strCommand += (this.DataLength * ((int)this.RegArea.AddressWidth) / 8 * (int)this.MessageCodeType).ToString("X4");
            strCommand += "00";
            strCommand += (char)ASCII.ETB;
            // CheckXOR runs from index 1 over Length - 1 characters, which skips SOH and includes
            // ETB. Its hex result is parsed and appended as one character.
            strCommand += ((char)Convert.ToInt32(strCommand.CheckXOR(1, strCommand.Length - 1), 16)).ToString();
            this.SendByte = strCommand.ToByteList();
            return this.SendByte;
        }


        #endregion

    }
}
