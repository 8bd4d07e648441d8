/*
 * Defines the stream 4 handoff messages as classes that convert between a decoded tree of
 * MessageBody items and typed properties. The bytes constructors let the base class decode the
 * tree first, then read fixed child positions into properties. Encoding builds the tree from those
 * properties only while MessageBody is still null, then passes it to the base Encoding for
 * serialization. S4F31 and S4F33 share the HCC and Error types for an acknowledge flag plus a list
 * of code/text pairs; S4F39 reuses S4F35's single-item layout, and S4F5, S4F7 and S4F9 reuse
 * S4F1's. Classes without properties leave the body entirely to the base.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    [System.ComponentModel.Description("Handoff Command Complete (HCC)")]
    public class S4F31 : BaseSxFx
    {
        /// <summary>
        /// Interlock Header
        /// </summary>
        public object TRLINK { get; set; }

        /// <summary>
        /// Material Controller Index
        /// </summary>
        public object MCINDEX { get; set; }

        /// <summary>
        /// Handoff Command Complete
        /// </summary>
        public HCC HCC { get; set; }
        public S4F31() : base()
        {
        }

        /// <summary>
        /// Expects a list of three items: TRLINK, MCINDEX, and a two-item list holding HOACK
        /// followed by a list whose entries are each an [ERRCODE, ERRTEXT] pair. A missing position
        /// throws on indexing. For example, an inner error list with two pairs yields an ERRORs
        /// count of 2, and an empty inner list yields an empty ERRORs.
        /// </summary>
        public S4F31(List<byte> bytes) : base(bytes)
        {
            this.TRLINK = this.MessageBody.SubMessageBody[0].Message;
            this.MCINDEX = this.MessageBody.SubMessageBody[1].Message;
            // HCC is replaced here, so the empty ERRORs list it starts with is overwritten by the
            // decoded pairs.
            this.HCC = new HCC()
            {
                HOACK = this.MessageBody.SubMessageBody[2].SubMessageBody[0].Message,
                ERRORs = this.MessageBody.SubMessageBody[2].SubMessageBody[1].SubMessageBody.Select(t => new Error() { ERRCODE = t.SubMessageBody[0].Message, ERRTEXT = t.SubMessageBody[1].Message }).ToList()
            };
        }

        /// <summary>
        /// Builds the same three-level tree that the bytes constructor reads, in the same order. A
        /// message decoded from bytes therefore re-encodes its received body. A message built in
        /// code needs TRLINK, MCINDEX and HCC set first. Once MessageBody exists, later property
        /// changes do not reach the output.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {                        
                        this.TRLINK.ObjToMessage(),
                        this.MCINDEX.ObjToMessage(),
                        new MessageBody(){SubMessageBody = new List<MessageBody>(){
                            this.HCC.HOACK.ObjToMessage(),
                            new MessageBody()
                            {
                                SubMessageBody = this.HCC.ERRORs.Select(t => new MessageBody() {
                                    SubMessageBody =new List<MessageBody>(){ t.ERRCODE.ObjToMessage(), t.ERRTEXT.ObjToMessage() }}).ToList()
                            }
                        }}
                    }
                };
            }

            // The base serializes whichever MessageBody is present, whether it was built above or
            // kept from decoding.
            return base.Encoding();
        }
    }

    /// <summary>
    /// Holds the acknowledge flag and the error pairs carried inside S4F31 and S4F33. ERRORs starts
    /// as an empty list, so an instance built in code encodes an empty error list without extra
    /// setup.
    /// </summary>
    public class HCC
    {
        public bool HOACK { get; set; }
        public List<Error> ERRORs { get; set; } = new List<Error>();
    }

    [System.ComponentModel.Description("Not Used")]
    public class S4F32 : BaseSxFx
    {        
        public S4F32() : base()
        {
        }

        public S4F32(List<byte> bytes) : base(bytes)
        {
        }
    }

    [System.ComponentModel.Description("Handoff Verified (HV)")]
    public class S4F33 : BaseSxFx
    {
        /// <summary>
        /// Interlock Header
        /// </summary>
        public object TRLINK { get; set; }

        /// <summary>
        /// Handoff Command Complete
        /// </summary>
        public HCC HCC { get; set; }

        public S4F33() : base()
        {
        }

        /// <summary>
        /// Same layout as S4F31 without MCINDEX: TRLINK at position 0 and the [HOACK, error list]
        /// pair at position 1, so every index here is one lower than in S4F31.
        /// </summary>
        public S4F33(List<byte> bytes) : base(bytes)
        {
            this.TRLINK = this.MessageBody.SubMessageBody[0].Message;
            this.HCC = new HCC()
            {
                HOACK = this.MessageBody.SubMessageBody[1].SubMessageBody[0].Message,
                ERRORs = this.MessageBody.SubMessageBody[1].SubMessageBody[1].SubMessageBody.Select(t => new Error() { ERRCODE = t.SubMessageBody[0].Message, ERRTEXT = t.SubMessageBody[1].Message }).ToList()
            };
        }

        /// <summary>
        /// Mirrors the two-item layout read by the bytes constructor. HCC must be assigned before a
        /// body can be built from it.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        this.TRLINK.ObjToMessage(),
                        new MessageBody(){SubMessageBody = new List<MessageBody>(){
                            this.HCC.HOACK.ObjToMessage(),
                            new MessageBody()
                            {
                                SubMessageBody = this.HCC.ERRORs.Select(t => new MessageBody() { SubMessageBody =new List<MessageBody>(){ t.ERRCODE.ObjToMessage(), t.ERRTEXT.ObjToMessage() }}).ToList()
                            }
                        }}
                    }
                };
            }

            return base.Encoding();
        }
    }
    [System.ComponentModel.Description("S4,F34 Not Used")]
    public class S4F34 : BaseSxFx
    {
        
        public S4F34() : base()
        {
        }

        public S4F34(List<byte> bytes) : base(bytes)
        {
        }
    }

    [System.ComponentModel.Description("Handoff Cancel Ready (HCR) ")]
    public class S4F35 : BaseSxFx
    {
        /// <summary>
        /// Interlock Header
        /// </summary>
        public object TRLINK { get; set; }

        public S4F35() : base()
        {
        }

        /// <summary>
        /// Unlike the other handoff messages, the whole body is the single TRLINK item rather than
        /// a list, so TRLINK is read from the root's own Message.
        /// </summary>
        public S4F35(List<byte> bytes) : base(bytes)
        {
            this.TRLINK = this.MessageBody.Message;
        }
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // The root item is TRLINK itself. This flat layout must match the bytes
                // constructor, and S4F39 inherits it unchanged.
                this.MessageBody = TRLINK.ObjToMessage();
            }

            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("S4,F36 Not Used")]
    public class S4F36 : BaseSxFx
    {
        
        public S4F36() : base()
        {
        }

        public S4F36(List<byte> bytes) : base(bytes)
        {
        }
    }

    [System.ComponentModel.Description("Handoff Cancel Ready Acknowledge (HCA) ")]
    public class S4F37 : BaseSxFx
    {
        /// <summary>
        /// Interlock Header
        /// </summary>
        public object TRLINK { get; set; }

        /// <summary>
        /// One-byte acknowledge code, read from and written to the second item after TRLINK.
        /// </summary>
        public byte HOCANCELACK { get; set; }

        public S4F37() : base()
        {
        }

        /// <summary>
        /// Reads a two-item list: TRLINK, then the cancel acknowledge byte.
        /// </summary>
        public S4F37(List<byte> bytes) : base(bytes)
        {
            this.TRLINK = this.MessageBody.SubMessageBody[0].Message;
            this.HOCANCELACK = this.MessageBody.SubMessageBody[1].Message;
        }

        /// <summary>
        /// Item order must match the constructor: TRLINK first, then HOCANCELACK.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {                        
                        this.TRLINK.ObjToMessage(),
                        this.HOCANCELACK.ObjToMessage(),
                    }
                };
            }

            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("S4,F38 Not Used")]
    public class S4F38 : BaseSxFx
    {
        public S4F38() : base()
        {
        }

        public S4F38(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// Inherits S4F35's parsing and Encoding unchanged, so a halt carries the same single TRLINK
    /// body as a cancel ready.
    /// </summary>
    [System.ComponentModel.Description("Handoff Halt (HH)")]
    public class S4F39 : S4F35
    {       
        public S4F39() : base()
        {
        }

        public S4F39(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// Carries no typed fields. Constructing it from bytes leaves MessageBody as the base decoded
    /// it.
    /// </summary>
    public class S4F4 : BaseSxFx
    {
        public S4F4() : base()
        {
        }

        public S4F4(List<byte> bytes) : base(bytes)
        {
        }
    }


    [System.ComponentModel.Description("S4,F40 Not Used")]
    public class S4F40 : BaseSxFx
    {
        public S4F40() : base()
        {
        }

        public S4F40(List<byte> bytes) : base(bytes)
        {
        }
    }


    [System.ComponentModel.Description("Handoff Halt Acknowledge (HHA)")]
    public class S4F41 : BaseSxFx
    {
        /// <summary>
        /// Interlock Header
        /// </summary>
        public object TRLINK { get; set; }

        public byte HOHALTACK { get; set; }

        public S4F41() : base()
        {
        }

        /// <summary>
        /// Same two-item shape as S4F37, with the halt acknowledge byte at position 1.
        /// </summary>
        public S4F41(List<byte> bytes) : base(bytes)
        {
            this.TRLINK = this.MessageBody.SubMessageBody[0].Message;
            this.HOHALTACK = this.MessageBody.SubMessageBody[1].Message;
        }

        /// <summary>
        /// Positions match the bytes constructor: TRLINK at 0, HOHALTACK at 1.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        this.TRLINK.ObjToMessage(),
                        this.HOHALTACK.ObjToMessage(),
                    }
                };
            }

            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("S4,F42 Not Used")]
    public class S4F42 : BaseSxFx
    {
        public S4F42() : base()
        {
        }

        public S4F42(List<byte> bytes) : base(bytes)
        {
        }

        /// <summary>
        /// Adds no items of its own; whatever MessageBody holds goes straight to the base
        /// serializer.
        /// </summary>
        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }

    /// <summary>
    /// Takes S4F1's constructors and Encoding as they are; only the type differs.
    /// </summary>
    public class S4F5 : S4F1
    {
        public S4F5() : base()
        {
        }

        public S4F5(List<byte> bytes) : base(bytes)
        {
        }
    }
    public class S4F6 : BaseSxFx
    {
        public S4F6() : base()
        {
        }

        public S4F6(List<byte> bytes) : base(bytes)
        {
        }
    }
    /// <summary>
    /// Like S4F5, this reuses S4F1's parsing and encoding without change.
    /// </summary>
    public class S4F7 : S4F1
    {
        public S4F7() : base()
        {
        }

        public S4F7(List<byte> bytes) : base(bytes)
        {
        }
    }
    public class S4F8 : BaseSxFx
    {
        public S4F8() : base()
        {
        }

        public S4F8(List<byte> bytes) : base(bytes)
        {
        }
    }
    public class S4F9 : S4F1
    {
        public S4F9() : base()
        {
        }

        public S4F9(List<byte> bytes) : base(bytes)
        {
        }
    }

}
