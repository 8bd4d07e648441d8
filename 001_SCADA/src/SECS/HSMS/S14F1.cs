/*
 * Models several SECS-II message types over BaseSxFx. Each type pairs a constructor that reads
 * typed properties out of a parsed MessageBody tree with an Encoding override that builds such a
 * tree from those properties. Reading indexes the tree by fixed positions, so a body with fewer
 * items than expected throws ArgumentOutOfRangeException. Encoding builds the tree only while
 * MessageBody is null and then hands off to the base Encoding, so once a tree exists, whether
 * parsed or built, later property changes are not encoded. AttrObject, AttrItem and SECSError are
 * plain holders for the nested lists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.SECS.HSMS
{
    /// <summary>
    /// The root has four items: an object specifier, an object type, a list of object ids, and a
    /// list holding, per object, its (ATTRID, ATTRDATA, ATTRRELN) entries. The last two lists line
    /// up by position.
    /// </summary>
    [Description(" GetAttr Request (GAR)  (S14F1)")]
    public class S14F1 : BaseSxFx
    {


        public S14F1() { }

        public S14F1(List<byte> bytes)
           : base(bytes)
        {
            // Item 0 is cast to string, so a non-string value there throws InvalidCastException.
            OBJSPEC = (string)(SECSEx.MessageToObject(MessageBody.SubMessageBody[0]));
            OBJTYPE = (SECSEx.MessageToObject(MessageBody.SubMessageBody[1]));
            Attributes = MessageBody.SubMessageBody[2].SubMessageBody.Select(t => new AttrObject() { ObjId = SECSEx.MessageToObject(t) }).ToList();
            // Only as many attribute lists as there are object ids are read. Surplus lists are
            // ignored, and objects left without one keep Attrs null.
            for (int i = 0; i < System.Math.Min(Attributes.Count, MessageBody.SubMessageBody[3].SubMessageBody.Count); i++)
            {
                // The three fields take each child's raw Message rather than going through
                // MessageToObject, unlike the object ids above.
                Attributes[i].Attrs = MessageBody.SubMessageBody[3].SubMessageBody[i].SubMessageBody.Select(t => new AttrItem() { ATTRID = t.SubMessageBody[0].Message, ATTRDATA = t.SubMessageBody[1].Message, ATTRRELN = t.SubMessageBody[2].Message }).ToList();
            }
        }

        public override List<byte> Encoding()
        {
            // Attributes and every object's Attrs must be non-null here, since each is enumerated
            // with Select.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(OBJSPEC),
                        SECSEx.ObjToMessage(OBJTYPE),
                        new MessageBody()
                        {
                            SubMessageBody=Attributes.Select(t=>SECSEx.ObjToMessage(t.ObjId)).ToList()
                        },
                        new MessageBody()
                        {
                            SubMessageBody=Attributes.Select(t=>t.Attrs).Select(t=>new MessageBody(){
                                SubMessageBody=t.Select(p=>new MessageBody()
                                {
                                    SubMessageBody=new List<MessageBody>()
                                    {
                                        SECSEx.ObjToMessage(p.ATTRID),
                                        SECSEx.ObjToMessage(p.ATTRDATA),
                                        SECSEx.ObjToMessage(p.ATTRRELN)
                                    }
                                }).ToList()
                            }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }



        public string OBJSPEC { get; set; }

        public object OBJTYPE { get; set; }

        /// <summary>
        /// One entry per object id; when decoding, an entry's Attrs comes from the list at the same
        /// index in item 3.
        /// </summary>
        public List<AttrObject> Attributes { get; set; }
    }


    /// <summary>
    /// The reply has two items: a list of objects, each an id with (ATTRID, ATTRDATA) pairs, then a
    /// status list holding OBJACK and a list of (code, text) errors.
    /// </summary>
    [Description("GetAttr Data (GAD) (S14F2) ")]
    public class S14F2 : BaseSxFx
    {
        /// <summary>
        /// Initialized empty so a reply with no errors encodes an empty list. Objs has no such
        /// default and must be set before Encoding.
        /// </summary>
        public List<SECSError> Errors { get; set; } = new List<SECSError>();

        public S14F2() { }

        public List<AttrObject> Objs { get; set; }

        public byte OBJACK { get; set; }

        public S14F2(List<byte> bytes)
            : base(bytes)
        {
            // Unlike S14F1, attribute fields here are converted with MessageToObject, and no
            // ATTRRELN is read.
            Objs = MessageBody.SubMessageBody[0].SubMessageBody.Select(t => new AttrObject()
            {
                ObjId = SECSEx.MessageToObject(t.SubMessageBody[0]),
                Attrs = t.SubMessageBody[1].SubMessageBody.Select(p => new AttrItem()
                {
                    ATTRID = SECSEx.MessageToObject(p.SubMessageBody[0]),
                    ATTRDATA = SECSEx.MessageToObject(p.SubMessageBody[1])
                }).ToList()
            }).ToList();
            OBJACK = (byte)this.MessageBody.SubMessageBody[1].SubMessageBody[0].Message;
            // Results of MessageToObject are cast to byte and string, so each error entry must
            // carry a boxed byte and a string or the cast throws.
            Errors = MessageBody.SubMessageBody[1].SubMessageBody[1].SubMessageBody.Select(t => new SECSError()
            {
                ErrorCode = (byte)SECSEx.MessageToObject(t.SubMessageBody[0]),
                ErrorText = (string)SECSEx.MessageToObject(t.SubMessageBody[1])
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {

                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>() {
                    new MessageBody(){
                        // Each object becomes a two-item list of its id and its attribute pairs,
                        // matching what the constructor reads back.
                        SubMessageBody=Objs.Select(t=>new MessageBody(){
                            SubMessageBody=new List<MessageBody>(){SECSEx.ObjToMessage(t.ObjId),
                            new MessageBody(){
                                SubMessageBody=t.Attrs.Select(a=>new MessageBody(){
                                    SubMessageBody=new List<MessageBody>(){
                                        SECSEx.ObjToMessage(a.ATTRID),
                                        SECSEx.ObjToMessage(a.ATTRDATA)
                                    }
                                }).ToList()
                            }}
                        }).ToList()
                    },
                    new MessageBody()
                    {
                        SubMessageBody=new List<MessageBody>()
                        {
                            SECSEx.ObjToMessage(OBJACK),
                            new MessageBody()
                            {
                                SubMessageBody=Errors.Select(t=>new MessageBody()
                                {
                                    SubMessageBody=new List<MessageBody>()
                                    {
                                        SECSEx.ObjToMessage( t.ErrorCode),
                                        SECSEx.ObjToMessage(t.ErrorText)
                                    }
                                }).ToList()
                            }
                        }
                    }
                }
                };
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// Holds one object id with its attributes. ObjId is typed object so any item value
    /// MessageToObject returns can be kept.
    /// </summary>
    public class AttrObject
    {
        public object ObjId { get; set; }

        public List<AttrItem> Attrs { get; set; }
    }

    public class AttrItem
    {
        public object ATTRID { get; set; }

        public object ATTRDATA { get; set; }

        /// <summary>
        /// Read and written only by S14F1; S14F2 and S14F3 leave it at its default of 0.
        /// </summary>
        public byte ATTRRELN { get; set; }
    }


    /*
     
        主机到设备发送修改属性的请求
        Q -> h到设备
        例子:

        Q: S14F3 W
        <L[3]
               <A[5] "PORT_UNIT">
               <"3">
               <L[2]
                       <L[3]
                               <A[5] "ATTRID">
                               <A[8] "CarrierID">
                               <U1 3>
                       >
                       <L[3]
                               <A[5] "ATTRID">
                               <A[8] "PortType">
                               <U1 1>
                       >
               >
        >
        Q: S14F3 W
        <L[3]
               <A[5] "PORT_UNIT">
               <"2"
               <L[2]
                       <L[3]
                               <A[5] "ATTRID">
                               <A[8] "PortType">
                               <U1 2>
                       >
               >
        > 
     */


    /// <summary>
    /// 修改属性
    /// </summary>
    [Description("SetAttr Request (SAR)   (S14F3) ")]
    public class S14F3 : BaseSxFx
    {
        /// <summary>
        /// To compose this message, fill OBJSPEC, OBJTYPE and Attributes with (ATTRID, ATTRDATA)
        /// pairs per object, then call Encoding.
        /// </summary>
        public S14F3() { }


        public S14F3(List<byte> bytes)
           : base(bytes)
        {
            // Same positional layout as S14F1, but only the first two fields of each attribute
            // entry are read; any further fields are ignored.
            OBJSPEC = (string)SECSEx.MessageToObject(MessageBody.SubMessageBody[0]);
            OBJTYPE = (SECSEx.MessageToObject(MessageBody.SubMessageBody[1]));
            Attributes = MessageBody.SubMessageBody[2].SubMessageBody.Select(t => new AttrObject() { ObjId = SECSEx.MessageToObject(t) }).ToList();
            // As in S14F1, lists beyond the number of object ids are dropped, and objects without
            // a list keep Attrs null.
            for (int i = 0; i < System.Math.Min(Attributes.Count, MessageBody.SubMessageBody[3].SubMessageBody.Count); i++)
            {
                Attributes[i].Attrs = MessageBody.SubMessageBody[3].SubMessageBody[i].SubMessageBody.Select(t => new AttrItem() { ATTRID = t.SubMessageBody[0].Message, ATTRDATA = t.SubMessageBody[1].Message }).ToList();
            }
        }

        public string OBJSPEC { get; set; }
        /// <summary>
        ///指定对象的类型 
        /// </summary>
        public object OBJTYPE { get; set; }

        public List<AttrObject> Attributes { get; set; }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Each object id in item 2 needs an Attrs list at the same position in item 3. A
                // null Attributes or Attrs throws during Select.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(OBJSPEC),
                        SECSEx.ObjToMessage(OBJTYPE),
                        new MessageBody()
                        {
                            SubMessageBody=Attributes.Select(t=>SECSEx.ObjToMessage(t.ObjId)).ToList()
                        },
                        new MessageBody()
                        {
                            SubMessageBody=Attributes.Select(t=>t.Attrs).Select(t=>new MessageBody(){
                                SubMessageBody=t.Select(p=>new MessageBody()
                                {
                                    SubMessageBody=new List<MessageBody>()
                                    {
                                        SECSEx.ObjToMessage(p.ATTRID),
                                        SECSEx.ObjToMessage(p.ATTRDATA)
                                    }
                                }).ToList()
                            }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }



    /// <summary>
    /// These abort classes carry no fields and add no Encoding override, so construction and
    /// encoding are whatever BaseSxFx provides.
    /// </summary>
    [Description("Abort Transaction (S1F0) ")]
    public class S1F0 : BaseSxFx
    {
        public S1F0()
        {
        }

        public S1F0(List<byte> bytes)
            : base(bytes)
        { }
    }

    [Description("Abort Transaction (S2F0) ")]
    public class S2F0 : BaseSxFx
    {
        public S2F0()
        {
        }

        public S2F0(List<byte> bytes)
            : base(bytes)
        { }
    }

    [Description("Abort Transaction (S3F0) ")]
    public class S3F0 : BaseSxFx
    {
        public S3F0() { }

        public S3F0(List<byte> bytes)
            : base(bytes)
        { }
    }


    /// <summary>
    /// The body is a single item, CEID. It is read from the root's own Message and encoded as the
    /// root itself rather than wrapped in a list.
    /// </summary>
    [Description("Event Report Request (ERR)  S,H->E")]
    public class S6F15 : BaseSxFx
    {
        public object CEID { get; set; }


        public S6F15() { }

        public S6F15(List<byte> bytes)
            : base(bytes)
        {
            CEID = MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = SECSEx.ObjToMessage(this.CEID);
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// One (code, text) entry in the S14F2 error list; ErrorCode is a byte to match the cast in
    /// that constructor.
    /// </summary>
    public class SECSError
    {
        public byte ErrorCode { get; set; }

        public string ErrorText { get; set; }
    }
}
