/*
 * Host request to enable or disable sending of one alarm, encoded as a two-item list of a binary
 * ALCD byte and the alarm id. The private ALCD property translates between that byte and the
 * public Action value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Enable/Disable Alarm Send (EAS)（H->E[reply]")]
    public class S5F3 : BaseSxFx
    {
        public AlarmAction Action { get; set; }

        private byte ALCD
        {
            get
            {
                // Only bit 7 carries meaning here: Set yields 0x80, and every other action yields
                // 0.
                if (Action == AlarmAction.Set) return 0x80;
                return 0;
            }
            set
            {
                // For a byte, shifting right by seven leaves bit 7 alone, so 0x80 becomes 1 and
                // 0x05 becomes 0 before the cast to AlarmAction.
                Action = (AlarmAction)(value >> 7);
            }
        }

        public object ALID { get; set; }

        public S5F3()
        {
        }

        public S5F3(List<byte> bytes)
            : base(bytes)
        {
            ALCD = MessageBody.SubMessageBody[0].Message[0];
            ALID = MessageBody.SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        SECSEx.ByteToBinMessage(ALCD),
                        SECSEx.ObjToMessage(ALID),
                    },
                };
            }
            return base.Encoding();
        }
    }
}
