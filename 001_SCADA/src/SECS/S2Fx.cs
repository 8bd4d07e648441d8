/*
 * Maps SECS stream 2 messages between raw bytes and typed properties. Each class derives from
 * BaseSxFx. Its byte constructor calls the base constructor and then copies values out of the
 * resulting MessageBody tree into its properties. Going the other way, Encoding builds a
 * MessageBody from those properties only when none exists yet, then hands it to BaseSxFx for
 * serialisation. S2F11 and S2F17 add no fields and rely on BaseSxFx alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace SCADA.SECS
{
    public class S2F1 : BaseSxFx
    {
        public string SPID { get; set; }
        public object LENGTH { get; set; }

        public S2F1()
        {
        }

        public S2F1(List<byte> bytes) : base(bytes)
        {
            // Both fields are read only when the body holds at least two items. With fewer items,
            // SPID and LENGTH stay null and no error is raised.
            if (MessageBody.SubMessageBody.Count >= 2)
            {
                SPID = MessageBody.SubMessageBody[0].Message;
                LENGTH = MessageBody.SubMessageBody[1].Message;
            }
        }

        public override List<byte> Encoding()
        {
            // A body that already exists, such as one decoded by the byte constructor, is sent as
            // it is, so property changes made after decoding are not encoded. Every Encoding
            // override in these classes uses the same check.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody() { SubMessageBody = new List<MessageBody>() { SECSEx.ObjToMessage(SPID), SECSEx.ObjToMessage(LENGTH) } };
            }
            return base.Encoding();
        }
    }
    public class S2F10 : BaseSxFx
    {
        public object SPR { get; set; }

        public S2F10()
        {
        }

        public S2F10(List<byte> bytes) : base(bytes)
        {
            // Here the whole body is a single item whose value becomes SPR, not a list of items.
            SPR = MessageBody.Message;
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = SECSEx.ObjToMessage(SPR);
            }
            return base.Encoding();
        }
    }
    /// <summary>
    /// Carries no fields of its own, and both constructors leave body handling to BaseSxFx.
    /// </summary>
    public class S2F11 : BaseSxFx
    {
        public S2F11() { }

        public S2F11(List<byte> bytes)
            : base(bytes)
        {
        }
    }
    public class S2F12 : BaseSxFx
    {
        public List<string> SPIDs { get; set; } = new List<string>();

        public S2F12() { }

        public S2F12(List<byte> bytes) 
            : base(bytes) 
        {
            // Each top-level item's value is appended in order, so an empty list body leaves SPIDs
            // empty.
            MessageBody.SubMessageBody.ForEach(t => SPIDs.Add(t.Message));
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody() { SubMessageBody = SPIDs.Select(t => SECSEx.ObjToMessage(t)).ToList() };
            }
            return base.Encoding();
        }
    }
    public class S2F13 : BaseSxFx
    {
        public List<object> ECIDs { get; set; } = new List<object>();

        public S2F13()
        {
        }

        public S2F13(List<byte> bytes)
            : base(bytes)
        {
            MessageBody.SubMessageBody.ForEach(t => ECIDs.Add(t.Message));
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody() { SubMessageBody = ECIDs.Select(t => SECSEx.ObjToMessage(t)).ToList() };
            }
            return base.Encoding();
        }
    }
    public class S2F14 : BaseSxFx
    {
        public List<object> ECVs { get; set; } = new List<object>();

        public S2F14() { }

        public S2F14(List<byte> bytes) 
            : base(bytes)
        {
            MessageBody.SubMessageBody.ForEach(t => ECVs.Add(t.Message));
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody() { SubMessageBody = ECVs.Select(t => SECSEx.ObjToMessage(t)).ToList() };
            }
            return base.Encoding();
        }
    }
    public class S2F15 : BaseSxFx
    {
        public List<ECS> ECSs { get; set; } = new List<ECS>();

        public S2F15() { }

        public S2F15(List<byte> bytes) : base(bytes)
        {
            MessageBody.SubMessageBody.ForEach(t =>
            {
                // Each item must hold at least two sub-items: index 0 is the ID and index 1 the
                // value. Any further sub-items are ignored.
                ECSs.Add(new ECS() { ECID = t.SubMessageBody[0].Message, ECV = t.SubMessageBody[1].Message });
            });
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Builds the same shape the constructor reads. For example, two ECS entries give a
                // list of two lists, each holding ECID and then ECV.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = ECSs.Select(t => new MessageBody()
                    {
                        SubMessageBody = new List<MessageBody>() { SECSEx.ObjToMessage(t.ECID), SECSEx.ObjToMessage(t.ECV) }
                    }).ToList()
                };
            }
            return base.Encoding();
        }
    }
    /// <summary>
    /// Holds one ID/value pair for S2F15. Both members are typed as object and are passed to
    /// SECSEx.ObjToMessage when encoding.
    /// </summary>
    public class ECS
    {
        public object ECID { get; set; }
        public object ECV { get; set; }
    }
    public class S2F16 : BaseSxFx
    {
        public byte EAC { get; set; }
        public S2F16(){}
        public S2F16(List<byte> bytes)
            : base(bytes)
        {
            // Only the first element of the body's value is kept as EAC.
            EAC = MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // EAC is encoded through ByteToBinMessage rather than ObjToMessage, which the
                // other classes use.
                MessageBody = SECSEx.ByteToBinMessage(EAC);
            }
            return base.Encoding();
        }
    }
    public class S2F17 : BaseSxFx 
    {
        public S2F17() { }

        public S2F17(List<byte> bytes)
            : base(bytes)
        {
        }
    }
}
