/*
 * Decodes a 1E reply. It reads the end code from the second byte (binary) or from the second hex
 * pair (text), and on zero passes the data after the header to MsgExtersion.Decoding. Any other
 * code becomes an ErrorMsg, with text taken from a table of known codes.
 */
using System.Collections.Generic;
using System.Linq;


namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC1E的返回信息
    /// </summary>
    internal class MC1EMessage : BaseMessage
    {
        /// <summary>
        /// Known end codes and their texts; 0x01 maps to an empty string, so its error message ends
        /// right after the prefix.
        /// </summary>
        private static Dictionary<byte, string> _errorCode = new Dictionary<byte, string>
        {
            {0x50, "0x50 副标题的命令/响应种类不是规定的代码"},
            {0x54, "0x54 在操作设置的参数[通信数据格式]中,选择了无法转换为二进制的ASCII码数据"},
            {0x56, "0x56 对方设备指定的软元件有误" },
            {0x57, "0x57 对方设备指定的命令点数超过各处理中的最大处理点数" },
            {0x58, "0x58 随访设备指定的命令的起始软元件号超出科指定的范围,位元件用命令中制定了字软元件,字软元件用了非16的倍数的数值指定了位软原件" },
            {0x5B, "0x5B 可编程控制器和以太网模块无法通信" },
            {0x60, "0x60 以太网模块和可编程控制器的通信时间超过监视定时器值" },
            {0x10, "0x10 PC号错误" },
            {0x11, "0x11 模式错误" },
            {0x18, "0x18 远程错误" },
            {0x01,""}
        };
        public MC1EMessage(BaseProtocol Protocol, RegArea TagArea) : base(Protocol, TagArea)
        { }
        public override void Decoding(List<byte> responseMsg)
        {
            if (responseMsg?.Count>0)
            {
                byte result ;
                if (this.Protocol.CodeType==CodeType.Bin)
                {
                    // Binary: byte 0 is skipped and byte 1 holds the end code.
                    result =responseMsg[1];
                }
                else
                {
                    // ASCII: characters 2-3 of MessageStr are parsed as hex, so "8100" gives 0x00.
                    result = byte.Parse(this.MessageStr.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
                }
                if (result== 0)
                {
                    if (this.Protocol.CodeType == CodeType.Bin)
                    {
                        this.DataBody = MsgExtersion.SubBody(responseMsg, 2, int.MaxValue);
                    }
                    else
                    {
                        // In text the header is four characters, twice the two binary header
                        // bytes.
                        this.DataBody = MsgExtersion.SubBody(responseMsg, 4, int.MaxValue);
                        if (this.RegArea.RegDataType == RegDataType.Bit)//位软元件按字返回,每字高字节在前
                        {
                            // Index i^2 swaps the two character pairs inside each group of four,
                            // so "1234" becomes "3412".
                            this.DataBody = this.DataBody.Select((t, i) => this.DataBody[i ^ 2]).ToList();
                        }
                    }
                    this.Data = MsgExtersion.Decoding(this.DataBody, this.Protocol, this.RegArea);
                }
                else
                {
                    if (_errorCode.ContainsKey(result))
                    {
                        this.ErrorMsg = $"{this.GetType()} 返回错误,错误码是{_errorCode[result]}";
                    }
                    else
                    {
                        // Codes missing from the table are shown as two hex digits.
                        this.ErrorMsg = $"{this.GetType()} 返回错误,错误码是{result.ToString("X2")}";
                    }
                }
            }
            else
            {
                this.ErrorMsg = $"{this.GetType()} 返回的消息为空";
            }
        }
    }
}
