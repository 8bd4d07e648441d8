/*
 * Request made of three top-level items: an OBJTYPE value, a list of OBJID values and a list of
 * ATTRID values. The byte constructor reads them by position. Encoding rebuilds that shape from
 * the properties when MessageBody is null, choosing each value's format code from its runtime
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S1F19 : BaseSxFx
    {
        public object OBJTYPE { get; set; }

        public List<object> OBJID { get; set; } = new List<object>();

        public List<object> ATTRID { get; set; } = new List<object>();

        public S1F19() : base()
        {

        }

        public S1F19(List<byte> bytes) : base(bytes)
        {
            // OBJTYPE keeps the raw Message of the first item; the second and third items must be
            // lists, whose entries go into OBJID and ATTRID in order.
            OBJTYPE = MessageBody.SubMessageBody[0].Message;

            MessageBody.SubMessageBody[1].SubMessageBody.ForEach(t =>
            {
                OBJID.Add(t.Message);
            });
            MessageBody.SubMessageBody[2].SubMessageBody.ForEach(t =>
            {
                ATTRID.Add(t.Message);
            });

        }

        public override List<byte> Encoding()
        {
            if (MessageBody is null)
            {
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        new MessageBody
                        {
                            // OBJTYPE must be set before encoding, and so must every OBJID and
                            // ATTRID entry, since GetType is called on each.
                            FormatCode = SECSEx.TypeToFormatCode(OBJTYPE.GetType()),
                            Message =OBJTYPE
                        },
                        new MessageBody
                        {
                            FormatCode = SECSFormatCode.Bin,
                            SubMessageBody = OBJID.Select(t=> new MessageBody  {  FormatCode= SECSEx.TypeToFormatCode(t.GetType()) ,Message=t}).ToList()
                        },
                        new MessageBody
                        {
                            FormatCode = SECSFormatCode.Bin,
                            SubMessageBody = ATTRID.Select(t=> new MessageBody  {  FormatCode= SECSEx.TypeToFormatCode(t.GetType()) ,Message=t}).ToList()
                        }
                    }
                };
            }

            return base.Encoding();
        }
    }
}
