/*
 * Builds the text frame for the serial formats. The frame is ENQ, a two-digit station number,
 * fixed fields, a two-letter bit or word read/write command, the device name and address, a
 * two-digit point count and, for writes, the values. It is optionally followed by a checksum and,
 * for Format4, CR LF. Read frames are cached in SendByte after their first encoding.
 */
using System.Collections.Generic;
using System.Text;
using SCADA.Drive.Mitsubishi.FX;

namespace SCADA.Drive.Mitsubishi.MC
{
    internal class MCCmd:BaseCmd
    {
        /// <summary>
        /// 是否包括校验位
        /// </summary>
        internal bool IsIncluedCheckSum { get; set; }
        internal MCTypes MCType { get; set; }
        public override List<byte> Encoding()
        {
            if (this.IsCoded && this.DataDirect == DataDirect.Read)
            {
                return this.SendByte;
            }
            string sendStr = "";
            sendStr += (char)ASCII.ENQ;
            sendStr += this.DeviceAddress.ToString("X2");
            sendStr += "FF";
            if (this.DataDirect == DataDirect.Read)
            {
                sendStr += this.RegArea.RegDataType == RegDataType.Bit ? "BR" : "WR";
            }
            else if(this.DataDirect == DataDirect.Write)
            {
                sendStr += this.RegArea.RegDataType == RegDataType.Bit ? "BW" : "WW";
            }
            sendStr += "0";
            // Counter and timer current values use CN/TN with a three-digit decimal address, so
            // the device field is five characters, the same as a one-letter name with four digits
            // (TN100 versus D0100).
            if (this.RegArea.AreaName =="CC"|| this.RegArea.AreaName == "TC")
            {
                if (this.RegArea.AreaName == "CC")
                {
                    sendStr += "CN" ;
                    sendStr += this.Address.ToString("D3");
                }
                else
                {
                    sendStr += "TN";
                    sendStr += this.Address.ToString("D3") ;
                }          
            }
            else if(this.RegArea.AddressType == AddressType.DEC)
            {
                sendStr += this.RegArea.AreaName;
                sendStr += this.Address.ToString("D4");
            }else if(this.RegArea.AddressType == AddressType.OCT)
            {
                sendStr += this.RegArea.AreaName;
                // Octal areas turn the address into octal text, then back through int.Parse so D4
                // can pad it: address 20 gives "24", then "0024".
                sendStr += int.Parse(MsgExtersion.IntToOct(this.Address)).ToString("D4");
            }
            // The count is two decimal digits, so 5 gives "05".
            sendStr += this.DataLength.ToString("D2");
            if (this.DataDirect == DataDirect.Write)
            {
                // A write must carry exactly DataLength values; a null list also fails this check
                // and throws.
                if (this.WriteParams?.Count != this.DataLength)
                {
                    throw new System.Exception("发送的指令中数据长度不正确");
                }
                if (this.RegArea.RegDataType == RegDataType.Word)
                {
                    foreach (var item in this.WriteParams)
                    {
                        sendStr += (item & 0xFFFF).ToString("X4");
                    }
                }
                else if (this.RegArea.RegDataType == RegDataType.Bit)
                {
                    foreach (var item in this.WriteParams)
                    {
                        // Each bit value is one hex digit, so 0 and 1 become "0" and "1".
                        sendStr += (item).ToString("X1");
                    }
                }
            }
            if (this.IsIncluedCheckSum)
            {
                // The checksum starts at character 1, skipping ENQ, and is appended before any CR
                // LF.
                sendStr += sendStr.CheckSum(1, int.MaxValue);
            }

            if (this.MCType==MCTypes.Format4)
            {
                sendStr += "\r\n";
            }
            this.SendByte = sendStr.ToByteList();
            return this.SendByte;
        }
    }
}
