/*
 * Reply listing status-variable records as SVNRR entries, each a three-item list of SVID, SVNAME
 * and UNITS. The byte constructor walks the parsed body into SVNRR, while Encoding builds a body
 * from SVNRR only when MessageBody is still null, so a parsed message keeps its existing body.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    public class S1F12 : BaseSxFx
    {
        public List<SVNRR> SVNRR { get; set; } = new List<SVNRR>();

        public S1F12() : base()
        {

        }

        public S1F12(List<byte> bytes) : base(bytes)
        {
            MessageBody.SubMessageBody.ForEach(t =>
            {
                // Positions 0, 1 and 2 of each inner list are read as SVID, SVNAME and UNITS.
                SVNRR.Add(new SVNRR { SVID = t.SubMessageBody[0].Message, SVNAME = t.SubMessageBody[1].Message, UNITS = t.SubMessageBody[2].Message });
            });

        }



        public override List<byte> Encoding()
        {
            if (MessageBody is null)
            {
                MessageBody = new MessageBody();

                List<MessageBody> subMessage = new List<MessageBody>();
                SVNRR.ForEach(t =>
                {
                    // SVID is always written as Int16 and both text fields as String, whatever the
                    // runtime type of SVID.
                    subMessage.Add(new MessageBody
                    {
                        SubMessageBody = new List<MessageBody>() { new MessageBody { FormatCode = SECSFormatCode.Int16, Message = t.SVID }, new MessageBody { FormatCode = SECSFormatCode.String, Message = t.SVNAME }, new MessageBody { FormatCode = SECSFormatCode.String, Message = t.UNITS } }

                    });
                });

                MessageBody.SubMessageBody = subMessage;
            }

            base.Encoding();
            return base.Encoding();
        }
    }

    /// <summary>
    /// Holds one status variable's identity plus a current value.
    /// </summary>
    public class SVNRR
    {
        public object SVID { get; set; }
        public string SVNAME { get; set; }
        public string UNITS { get; set; }

        public DateTime LastUpdateTime { get; set; }

        private object _Value;

        public object Value
        {
            get
            {
                return _Value;
            }

            // Every assignment, even of an unchanged value, stamps LastUpdateTime with local
            // DateTime.Now.
            set
            {
                _Value = value;
                LastUpdateTime = DateTime.Now;
            }

        }

    }
}
