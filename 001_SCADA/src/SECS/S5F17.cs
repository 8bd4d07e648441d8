/*
 * Host request to abort exception recovery, whose body is a single item, the exception id, rather
 * than a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Exception Recovery Abort Request (EXRAR)(H->E)")]
    public class S5F17 : BaseSxFx
    {
        public string EXID { get; set; }
        public S5F17()
        {
        }

        public S5F17(List<byte> bytes)
            : base(bytes)
        {
            // The body is read as one item, not a list, so EXID comes straight from the top-level
            // Message.
            EXID = MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            // Built only when no body exists, so a parsed message keeps its received body.
            if (MessageBody == null)
            {
                MessageBody = SECSEx.ObjToMessage(EXID);
            }
            return base.Encoding();
        }
    }
}
