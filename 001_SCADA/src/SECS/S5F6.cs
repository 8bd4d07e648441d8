/*
 * Equipment reply listing alarm data. The body is a list with one three-item list per alarm,
 * holding the ALCD byte, the alarm id and the alarm text. Each LAD holds one entry and packs
 * Action and AlarmType into ALCD.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    [Description("List Alarm Data (LAD) (E->H)")]
    public class S5F6 : BaseSxFx
    {
        public List<LAD> LADs { get; set; } = new List<LAD>();

        public S5F6()
        {
        }

        public S5F6(List<byte> bytes) : base(bytes)
        {
            // Each element maps in order: item 0's first byte goes to ALCD, whose internal setter
            // splits it into Action and AlarmType; item 1 goes to ALID and item 2 to ALTX. An
            // empty outer list gives an empty LADs.
            LADs = MessageBody.SubMessageBody.Select(t => new LAD
            {
                ALCD = t.SubMessageBody[0].Message[0],
                ALID = t.SubMessageBody[1].Message,
                ALTX = t.SubMessageBody[2].Message,
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Entries are written in LADs order, each as the same three-item list the
                // constructor reads.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = LADs.Select(t => new MessageBody()
                    {
                        SubMessageBody = new List<MessageBody>
                        {
                            SECSEx.ByteToBinMessage(t.ALCD),
                            SECSEx.ObjToMessage(t.ALID),
                            SECSEx.ObjToMessage(t.ALTX),
                        }
                    }) .ToList()
                };
            }

            return base.Encoding();
        }
    }

    public class LAD
    {
        public AlarmAction Action { get; set; }
        public AlarmType AlarmType { get; set; }

        public byte ALCD
        {
            get
            {
                // Bit 7 is set for Set and cleared otherwise, with AlarmType in the low seven
                // bits; AlarmType 3 gives 0x83 when Set and 0x03 otherwise.
                if (Action == AlarmAction.Set) return (byte)((int)AlarmType | 0x80);
                return (byte)((int)AlarmType & 0x7F);
            }
            internal set
            {
                // This is the inverse split: 0x83 gives Action from 0x83 >> 7 = 1 and AlarmType
                // from 0x83 & 0x7F = 3.
                Action = (AlarmAction)(value >> 7);
                AlarmType = (AlarmType)(value & 0x7F);
            }
        }

        public object ALID { get; set; }
        public string ALTX { get; set; }
    }
}
