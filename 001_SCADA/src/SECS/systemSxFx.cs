/*
 * Decodes and encodes S1F20, whose body is a two-item list. The first item is a list of attribute
 * lists, and the second is a list of error code/text pairs. The byte constructor flattens the
 * first part into ATTRDATA as plain values and turns the second part into Error objects. When no
 * body exists yet, Encoding rebuilds the same nesting and takes each item's format code from the
 * runtime type of its value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace SCADA.SECS
{
    public class S1F20 : BaseSxFx
    {
        //附加属性
        public List<List<object>>ATTRDATA { get; set; } = new List<List<object>>();
        /// <summary>
        /// The byte constructor replaces this list as a whole rather than adding to it.
        /// </summary>
        public List<Error>ERRs { get; set; } = new List<Error>();

        public S1F20() { }

        public S1F20(List<byte> bytes) : base(bytes)
        {
            // Decoding indexes items 0 and 1 of the body without a count check, so the body must
            // be a two-item list with attribute lists first and error pairs second.
            MessageBody.SubMessageBody[0].SubMessageBody.ForEach(t =>
                                                  {
                                                      var attrData = new List<object>();
                                                      // Only each inner item's value is kept and its
                                                      // format code is dropped. Encoding later derives the
                                                      // code again from the value's runtime type.
                                                      t.SubMessageBody.ForEach(p => attrData.Add(p.Message));
                                                      ATTRDATA.Add(attrData);
                                                  }
                                             );
            ERRs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t => new Error() { ERRCODE = t.SubMessageBody[0].Message,ERRTEXT = t.SubMessageBody[1].Message}).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        new MessageBody(){
                            // Each attribute value gets its format code from TypeToFormatCode
                            // applied to p.GetType(), so a null value throws when GetType is
                            // called.
                            SubMessageBody = ATTRDATA.Select(t => new MessageBody()
                                                                 {
                                                                     SubMessageBody = t.Select(p => new MessageBody()
                                                                                                    {
                                                                                                        FormatCode = SECSEx.TypeToFormatCode(p.GetType()),
                                                                                                        Message = p,
                                                                                                    }).ToList()
                                                                 }).ToList()
                        },
                        new MessageBody(){
                            SubMessageBody = ERRs.Select(t => new MessageBody()
                                                             {
                                                                 SubMessageBody = new List<MessageBody>()
                                                                                  {
                                                                                      new MessageBody()
                                                                                      {
                                                                                          // For example, one Error with an int code and a
                                                                                          // string text becomes a list holding one two-item
                                                                                          // list, code first and text second, each typed from
                                                                                          // its own value.
                                                                                          FormatCode = SECSEx.TypeToFormatCode(t.ERRCODE.GetType()),
                                                                                          Message = t.ERRCODE,
                                                                                      },
                                                                                      new MessageBody()
                                                                                      {
                                                                                          FormatCode = SECSEx.TypeToFormatCode(t.ERRTEXT.GetType()),
                                                                                          Message = t.ERRTEXT,
                                                                                      },
                                                                                  }
                                                             }).ToList()
                        },
                    }
                };
            }
            return base.Encoding();
        }
    }
    /// <summary>
    /// Holds one code/text pair from the S1F20 error list. The code is typed as object while the
    /// text is a string.
    /// </summary>
    public class Error
    {
        public object ERRCODE { get; set; }
        public string ERRTEXT { get; set; }
    }
}
