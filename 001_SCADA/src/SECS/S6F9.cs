/*
 * Holds an S6F9 message and reads PFCD from the first byte of the first item of a received body.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Formatted Variable Send (FVS)(E->H[reply])")]
    public class S6F9 : BaseSxFx
    {

        public byte PFCD { get; set; }

        public dynamic DATAID { get; set; }


        public dynamic CEID { get; set; }

        public S6F9()
        {

        }

        public S6F9(List<byte> bytes):base(bytes)
        {
            // Expects a list body whose first item holds at least one byte.
            PFCD = MessageBody.SubMessageBody[0].Message[00];
        }

        /// <summary>
        /// Sends MessageBody as it stands. When it is null, only the length and the header are
        /// written.
        /// </summary>
        public override List<byte> Encoding()
        {
            var body = this.MessageBody;

            return base.Encoding();
        }
    }
}
