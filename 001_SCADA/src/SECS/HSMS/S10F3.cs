/*
 * Models an S10F3 message whose body is a two-item list: a Bin item holding TID and a second item
 * converted from Text by SECSEx.ObjToMessage. The byte-list constructor lets the base class parse
 * the bytes and then reads both items back. Encoding builds the body from the properties only when
 * none exists yet, then hands off to the base encoder.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS.HSMS
{
    /// <summary>
    /// Terminal Display, Single (VTN)  (S10F3)
    /// </summary>
    [System.ComponentModel.Description(" Terminal Display, Single (VTN)  (S10F3)")]
    public class S10F3 : BaseSxFx
    {
        /// <summary>
        ///默认为0
        /// </summary>
        public List<byte> TID { get; set; } = new List<byte>() { 0 };
        
        public object Text { get; set; } = "";

        public S10F3()
        {
        }

        public S10F3(List<byte> bytes) : base(bytes)
        {
            // The cast assumes the parsed first item carries a List<byte> in Message; the second
            // item is kept as whatever object the parser produced.
            TID = (List<byte>)this.MessageBody.SubMessageBody[0].Message;
            Text = this.MessageBody.SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            // A body already present, such as one parsed by the byte-list constructor, is reused
            // as is, so edits to TID or Text made after parsing are not encoded.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>() {
                        new MessageBody(){ FormatCode = SECSFormatCode.Bin, Message = TID },
                        SECSEx.ObjToMessage(Text)
                    }
                };
            }

            return base.Encoding(); 
        }
    }
}
