/*
 * Parses and builds a message that holds one timestamp as text. Reading accepts a 12-character
 * yyMMddHHmmss or a 16-character yyyyMMddHHmmssff string, but Encoding always writes the
 * 16-character form.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 設備時間要求
    /// </summary>
    public class S2F18 : BaseSxFx
    {
        /// <summary>
        /// 時間
        /// </summary>
        public DateTime TIME { get; set; }

        public S2F18(List<byte> bytes) : base(bytes)
        {
            try
            {
                // Any other length, or any exception caught below, leaves TIME at
                // default(DateTime).
                if (this.MessageBody.Message.Length == 12)//yymmddhhmmss
                  this.TIME = DateTime.ParseExact((string)this.MessageBody.Message, "yyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                else if (this.MessageBody.Message.Length == 16)//yyyymmddhhmmssff
                    this.TIME = DateTime.ParseExact((string)this.MessageBody.Message, "yyyyMMddHHmmssff", System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
            }
        }

        public S2F18()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // This runs only when there is no body yet, so a parsed or preset body is re-sent
                // unchanged and later edits to TIME are ignored.
                this.MessageBody = TIME.ToString("yyyyMMddHHmmssff").ObjToMessage();
            }
            return base.Encoding();
        }
    }
}
