/*
 * Message classes for stream 1, functions 3 to 9. Each byte-list constructor passes decoding to
 * BaseSxFx, then lifts the fields it needs from MessageBody. Encoding builds MessageBody from the
 * fields only while it is still null, then defers to the base. Because the body is built once,
 * fields changed after decoding or after a first Encoding are not re-encoded unless MessageBody is
 * cleared.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace SCADA.SECS
{
    public class S1F3 : BaseSxFx
    {
        public List<object> SVID = new List<object>();

        public S1F3() { }

        public S1F3(List<byte> bytes) 
            : base(bytes) 
        {
            // Each sub-item's Message becomes one SVID entry, in body order.
            MessageBody.SubMessageBody.ForEach(t => SVID.Add(t.Message));
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Each SVID is turned into a sub-item by SECSEx.ObjToMessage.
                MessageBody = new MessageBody() 
                {
                    SubMessageBody = SVID.Select(t => SECSEx.ObjToMessage(t)).ToList()
                };
            }
            return base.Encoding();
        }
    }

    public class S1F4 : BaseSxFx
    {
        public List<object> SV = new List<object>();
        public S1F4()
        {
            // A reply carries no W bit.
            Header.RequireReply = false;
        }

        public S1F4(List<byte> bytes) 
            : base(bytes) 
        {
            SV = MessageBody.SubMessageBody.Select(t => t.Message).ToList();
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Each value's format code comes from its own runtime type, so the list may mix
                // types.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = SV.Select(t =>
                                                new MessageBody()
                                                { FormatCode = SECSEx.TypeToFormatCode(t.GetType()), Message = t }
                                              ).ToList()
                };
            }
            return base.Encoding();
        }
    }
    public class S1F5 : BaseSxFx
    {
        public byte SFCD { get; set; }

        public S1F5()
        {
        }

        public S1F5(List<byte> bytes) 
            : base(bytes) 
        {
            // The SFCD is the first byte when the body holds a byte list, and otherwise the body
            // value itself.
            SFCD = MessageBody.Message is List<byte> ? MessageBody.Message[0] : MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // SFCD is a byte, so its format code is the one matched to the byte type. S1F6, by
                // contrast, sends a one-byte Bin item.
                MessageBody = new MessageBody()
                {
                    FormatCode = SECSEx.TypeToFormatCode(SFCD.GetType()),
                    Message = SFCD
                };
            }
            return base.Encoding();
        }
    }
    public class S1F6 : BaseSxFx
    {
        public byte SFCD { get; set; }

        public S1F6() 
        {
            Header.RequireReply = false;
        }

        public S1F6(List<byte> bytes) 
            : base(bytes) 
        {
            // Expects a body whose Message can be indexed; its first element is the SFCD.
            SFCD = (byte)MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                { 
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte>() { SFCD}
                };
            }
            return base.Encoding();
        }
    }
    public class S1F7 : S1F6
    {
        public S1F7()
        {
            // Reuses S1F6's body layout but sets the W bit again, which S1F6's constructor
            // cleared.
            Header.RequireReply = true;
        }

        public S1F7(List<byte> bytes) 
            : base(bytes) 
        {
        }
    }

    /// <summary>
    /// Inherits S1F6's layout and, through the base parameterless constructor, its no-reply header.
    /// </summary>
    public class S1F8 : S1F6
    {
        public S1F8()
        {
        }

        public S1F8(List<byte> bytes) : base(bytes)
        {
        }
    }
    /// <summary>
    /// Declares no body fields of its own.
    /// </summary>
    public class S1F9 : BaseSxFx
    {
        public S1F9() { }

        public S1F9(List<byte> bytes) 
            : base(bytes) 
        {
        }
    }
}
