/*
 * Request carrying a flat list of SVID values, filled from a parsed body or turned into one item
 * per value when encoded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S1F11 : BaseSxFx
    {
        public List<object> SVID = new List<object>();
        public S1F11() : base()
        {

        }

        public S1F11(List<byte> bytes) : base(bytes)
        {
            // Each top-level item's Message goes into SVID in body order.
            MessageBody.SubMessageBody.ForEach(t =>
            {
                SVID.Add(t.Message);
            });
        }

        public override List<byte> Encoding()
        {
            if (MessageBody is null)
            {
                // SVID entries must not be null, since each item's format code comes from the
                // value's runtime type.
                MessageBody = new MessageBody
                {
                    SubMessageBody =
                    SVID.Select(t => new MessageBody
                    {
                        FormatCode = SECSEx.TypeToFormatCode(t.GetType()),
                        Message = t
                    }).ToList()

                };
            }

            return base.Encoding();
        }
    }
}
