/*
 * Describes an equipment name and a list of HR records, each an eleven-item list. The constructor
 * maps item positions to HR properties, and Encoding emits the same positions in the same order.
 * The two sides must therefore change together whenever the layout changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S4F27 : BaseSxFx
    {
        public string EQNAME { get; set; }

        public List<HR> HRs { get; set; } = new List<HR>();

        public S4F27() { }

        public S4F27(List<byte> bytes) : base(bytes)
        {
            EQNAME = MessageBody.SubMessageBody[0].Message;
            // Each record needs all eleven items, index 0 through 10; a record with only ten items
            // throws on index 10 rather than leaving TRAUTOSTART at its default.
            HRs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t =>
            {
                return new HR()
                {
                    TRLINK = t.SubMessageBody[0].Message,
                    TRPORT = t.SubMessageBody[1].Message,
                    TROBJNAME = t.SubMessageBody[2].Message,
                    TROBJTYPE = t.SubMessageBody[3].Message,
                    TRROLE = t.SubMessageBody[4].Message,
                    TRPTNR = t.SubMessageBody[5].Message,
                    TRPTPORT = t.SubMessageBody[6].Message,
                    TRDIR = t.SubMessageBody[7].Message,
                    TRTYPE = t.SubMessageBody[8].Message,
                    TRLOCATION = t.SubMessageBody[9].Message,
                    TRAUTOSTART = t.SubMessageBody[10].Message
                };
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // The tree is built only once, so after decoding or a first call, edits to EQNAME or
            // HRs are not encoded.
            if (MessageBody == null)
            {
                // The order here, TRLINK first and TRAUTOSTART last, mirrors the constructor's
                // indexes 0 through 10.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(EQNAME),
                        new MessageBody()
                        {
                            SubMessageBody = HRs.Select(t => new MessageBody()
                                {SubMessageBody = new  List<MessageBody>(){ SECSEx.ObjToMessage(t.TRLINK) , SECSEx.ObjToMessage(t.TRPORT),
                                    SECSEx.ObjToMessage(t.TROBJNAME), SECSEx.ObjToMessage(t.TROBJTYPE),
                                    SECSEx.ObjToMessage(t.TRROLE), SECSEx.ObjToMessage(t.TRPTNR), SECSEx.ObjToMessage(t.TRPTPORT),
                                    SECSEx.ObjToMessage(t.TRDIR), SECSEx.ObjToMessage(t.TRTYPE), SECSEx.ObjToMessage(t.TRLOCATION),
                                    SECSEx.ObjToMessage(t.TRAUTOSTART)
                                } }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// Plain holder for one eleven-field record; nothing is validated here, and the object-typed
    /// fields keep whatever value decoding assigns.
    /// </summary>
    public class HR
    {
        public object TRLINK { get; set; }
        public object TRPORT { get; set; }
        public string TROBJNAME { get; set; }
        public object TROBJTYPE { get; set; }
        /// <summary>
        /// TRROLE, TRDIR and TRTYPE are held as single bytes, at record positions 4, 7 and 8.
        /// </summary>
        public byte TRROLE { get; set; }
        public string TRPTNR { get; set; }
        public object TRPTPORT { get; set; }
        public byte TRDIR { get; set; }
        public byte TRTYPE { get; set; }
        public object TRLOCATION { get; set; }
        public bool TRAUTOSTART { get; set; }
    }
}
