/*
 * Decodes a Modbus RTU reply for one register area. It first checks the device address and the
 * CRC. Read function codes fill DataBody and Data, write codes are accepted with nothing to
 * decode, and any other code stores a text for the exception code in ErrorMsg. Exceptions are
 * caught, so problems are reported through ErrorMsg.
 */
using System.Collections.Generic;

namespace SCADA.Drive.Modbus
{
    internal class ModbusRtuMessage : BaseMessage
    {
        public ModbusRtuMessage(BaseProtocol Protocal, RegArea RegArea) : base(Protocal, RegArea)
        {
        }

        public override void Decoding(List<byte> ResponseMsg)
        {
            try
            {
                // The device address and function code are read from MessageBody, while the CRC
                // and the data come from ResponseMsg, so MessageBody must be set before Decoding
                // runs. A CRC run over a frame that includes its own CRC bytes yields 0 when the
                // frame is intact.
                if (MessageBody[0] == (byte)Protocol.DeviceAddress)
                {
                    //校验返回结果
                    if (ResponseMsg.CheckCRC(65535, 0, int.MaxValue) == 0)
                    {
                        // Codes 1 to 4 and vendor codes 0x64 and 0x66 carry data; the write codes
                        // listed next only echo the request.
                        switch (MessageBody[1])
                        {
                            case 0x01:
                            case 0x02:
                            case 0x03:
                            case 0x04:
                            case 0x64:
                            case 0x66:
                                //获得数据截取数组
                                DataBody = MsgExtersion.SubBody(ResponseMsg, 3, ResponseMsg.Count - 2);
                                // DataBody starts at index 3, after the address, function code and
                                // byte count. For MixHex areas, each word decoded with the parent
                                // area is spread into 16 entries, lowest bit first; for example,
                                // word 0x0003 adds 1, 1 and then fourteen 0s.
                                if (RegArea.AddressType == AddressType.MixHex)
                                    MsgExtersion.Decoding(DataBody, Protocol, RegArea.ParentRegArea).ForEach(t =>
                                    {
                                        for (int bit = 0; bit < 16; bit++)
                                            Data.Add((t >> bit) & 1);
                                    });
                                else
                                    Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                                break;
                            case 0x05:
                            case 0x06:
                            case 0x10:
                            case 0x0F:
                            case 0x41:
                            case 0x65:
                            case 0x67:
                                break;
                            default:
                                // An exception reply carries its code in the third byte. Codes
                                // other than 1 to 4 leave ErrorMsg unchanged.
                                switch (MessageBody[2])
                                {
                                    case 0x01:
                                        ErrorMsg = this.GetType().Name + " 非法功能码";
                                        break;
                                    case 0x02:
                                        ErrorMsg = this.GetType().Name + " 非法数据地址";
                                        break;
                                    case 0x03:
                                        ErrorMsg = this.GetType().Name + " 非法数据";
                                        break;
                                    case 0x04:
                                        ErrorMsg = this.GetType().Name + " 从设备故障";
                                        break;
                                }
                                break;
                        }
                    }
                    else
                        ErrorMsg = this.GetType().Name + " 返回结果CRC校验错误";
                }
                else
                    ErrorMsg = this.GetType().Name + " 设备返回的地址不正确";
            }
            catch (System.Exception ex)
            {
                // The exception is printed and its message becomes ErrorMsg, so the caller sees a
                // failure instead of a throw.
                ex.Print();
                ErrorMsg = ex.Message;
            }
        }
    }
}
