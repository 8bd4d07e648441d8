/*
 * Reads and writes a three-item list: LOC and PPID as single items, then a nested list of MID
 * values stored in MIDs. Parsing selects items by position, and Encoding rebuilds that order only
 * when MessageBody is null, deriving each format code from the value's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 刀具壽命設定
    /// </summary>
    public class S2F27 : BaseSxFx
    {
        /// <summary>
        /// LOC:保留
        /// </summary>
        public object LOC { get; set; }
        /// <summary>
        /// PPID:保留
        /// </summary>
        public object PPID { get; set; }
        /// <summary>
        /// MIDs
        /// </summary>
        public List<object> MIDs { get; set; } = new List<object>();

        /// <summary>
        /// Needs at least three sub-items, and the third must be a list. The Message of each entry
        /// in that list is appended to MIDs, which starts empty.
        /// </summary>
        public S2F27(List<byte> bytes) : base(bytes)
        {
            this.LOC = this.MessageBody.SubMessageBody[0].Message;
            this.PPID = this.MessageBody.SubMessageBody[1].Message;
            //subList
            this.MessageBody.SubMessageBody[2].SubMessageBody.ForEach(t => MIDs.Add((Object)t.Message));
        }

        public S2F27()
        {
        }

        public override List<byte> Encoding()
        {
            // A preset or parsed body is sent unchanged, so edits to LOC, PPID or MIDs made after
            // parsing do not reach the output.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody> {
                        new MessageBody{
                            // LOC, PPID and every MID must be non-null, because GetType() is
                            // called on each of them.
                            FormatCode = this.LOC.GetType().TypeToFormatCode(),
                            Message = this.LOC
                        },
                        new MessageBody
                        {
                            FormatCode = PPID.GetType().TypeToFormatCode(),
                            Message=this.PPID
                        },
                        new MessageBody
                        {
                            SubMessageBody = this.MIDs.Select(t =>new MessageBody
                            {
                                FormatCode = t.GetType().TypeToFormatCode(),
                                Message = t
                            }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }
}
