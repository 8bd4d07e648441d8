/*
 * Checks and unpacks an FBs reply. It verifies the two checksum characters before the final ETX
 * and reads the status character at position 5. It then decodes the data of successful reads or
 * turns known status codes into error messages.
 */
using System.Collections.Generic;

namespace SCADA.Drive.FBs
{
    internal class FatekMessage : BaseMessage
    {
        public FatekMessage(BaseProtocol Protocol, RegArea RegArea) : base(Protocol, RegArea)
        {
        }

        public override void Decoding(List<byte> ResponseMsg)
        {
            // The checksum is recomputed over the text before the last three characters (two
            // checksum characters plus ETX) and compared with those two characters.
            if (ScadaExtersion.CheckSum(MessageStr, 0, MessageStr.Length - 3) == MessageStr.Substring(MessageStr.Length - 3, 2))
            {
                // Position 5 follows the start byte, the two station digits and the two command
                // digits, matching the request layout.
                var  code= MessageStr.Substring(5, 1);
                if (code == "0")
                {
                    // Command digits 45 and 47 are the write commands, so a successful write ends
                    // here with no data to decode.
                    if (MessageStr.Substring(4, 1) == "5" || MessageStr.Substring(4, 1) == "7")
                    {
                        return;
                    }
                    // The data is cut from offset 6, just past the status character, with Count -
                    // 3 as the bound before the checksum and ETX.
                    DataBody = MsgExtersion.SubBody(ResponseMsg, 6, ResponseMsg.Count - 3);
                    Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                }
                else
                {
                    // Any status code not listed here leaves ErrorMsg unset.
                    if (code == "2") ErrorMsg = "不合法数值";
                    else if (code == "4") ErrorMsg = "不合法的命令格式";
                    else if (code == "5") ErrorMsg = "不能启动（下 RUN 命令但 Ladder Checksum 不合";
                    else if (code == "6") ErrorMsg = "不能启动（下 RUN 命令但 PLC ID ≠Ladder ID ）";
                    else if (code == "7") ErrorMsg = "不能启动（下 RUN 命令但程序语法错误）";
                    else if (code == "9") ErrorMsg = "不能启动（下 RUN 命令，但 Ladder 的程序指令 PLC 无法执行）";
                    else if (code == "A") ErrorMsg = "不合法的地址";
                }
            }
            else
            {
                ErrorMsg = "PLC响应和校验错误";
            }
        }
    }
}
