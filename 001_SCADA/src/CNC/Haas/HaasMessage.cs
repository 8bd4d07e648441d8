/*
 * Decodes one raw Haas reply into MessageStr, the cleaned full text, and Value, the last
 * comma-separated field, which BaseHaasCNC uses to fill registers.
 */
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SCADA.CNC.Haas
{
    public class HaasMessage : BaseMessage
    {
        internal string cmd;

        internal string Value { set; get; }

        public HaasMessage(BaseDevice device, RegArea regArea) : base(device, regArea)
        {
        }

        //>PROGRAM,WAIT,\"SETUP\"^E.O.F.^E.O.R.^ENTER CYC START

        public override void Decoding(List<byte> responseMsg)
        {
            var bs = Encoding.ASCII.GetString(responseMsg.ToArray());
            // Cuts the final byte, the '>' that ended the reply, before trimming; ASCII gives one
            // character per byte, so the byte count matches the string length.
            string str = bs.Substring(0, responseMsg.Count - 1).Trim();
            if (str.EndsWith("\x17"))
            {
                str = str.Substring(0, str.Length - 1);
            }
            str = str.Replace("\r\n\x02", "");

            MessageStr = str;

            // Value is the trimmed last field, so ">SERIAL NUMBER, 1234567" yields "1234567"; a
            // reply with no comma keeps the whole string untrimmed.
            var elements = Regex.Split(str, ",");
            if (elements.Length > 1)
            {
                Value = Regex.Split(str, ",")[elements.Length - 1].Trim();
            }
            else
            {
                Value = elements[0];
            }
        }
    }
}
