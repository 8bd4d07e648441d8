/*
 * Reads and writes a five-item list: TRID, DSPER, TOTSMP and REPGSZ as single items, followed by a
 * nested list of SVID values. The parsing constructor picks items by position, and Encoding
 * rebuilds the same order, taking each item's format code from the runtime type of the stored
 * value. A body that already exists, whether parsed or assigned, is encoded as is, so property
 * changes made after that point are not sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 裝載報告組定義
    /// <para>
    /// TRID (u2, u4, l, a) | DSPER (a)：檢索間隔 開始：hh:mm:ss.sss 不檢索：WFCLR：等待清除 | TOTSMP:需檢索的變數數量 | REPGSZ:一個子組中的最大檢索變數，指定-1代表資料量無限制 |
    /// <para>SUBLIST</para>
    /// <para>
    /// SVID：資料變數 無檢索：{} 間隔檢索：DVIDint | RPTID：組編號 {}
    /// </para>
    /// <para>
    /// SVID：資料變數 事件驅動資料收集(當例外檢索時SEND資料)：DVID | RPTID：組編號 {} 
    /// </para>
    /// <para>
    /// RPTID | VID
    /// </para>
    /// </para>
    /// </summary>
    public class S2F23 : BaseSxFx
    {
        /// <summary>
        /// 跟蹤數據設定ID
        /// </summary>
        public object TRID { get; set; }
        //DSPER
        /// <summary>
        /// 跟蹤數據抽樣的時間間隔
        /// </summary>
        public string DSPER { get; set; }
        /// <summary>
        /// 要進行跟蹤的SV數量或SV集群個數
        /// </summary>
        public object TOTSMP { get; set; }
        /// <summary>
        /// 一次報告的組內數
        /// </summary>
        public object REPGSZ { get; set; }
        //SUBLIST
        /// <summary>
        /// 是一個含有欲跟蹤的SV鍵值的陣列
        /// </summary>
        public List<Object> SVID = new List<Object>();

        /// <summary>
        /// Expects the body to have at least five sub-items in this order, and the fifth must
        /// itself be a list. Fewer sub-items make the indexing throw ArgumentOutOfRangeException.
        /// </summary>
        public S2F23(List<byte> bytes) : base(bytes)
        {
            this.TRID = this.MessageBody.SubMessageBody[0].Message;
            // DSPER is typed string, so the second item's Message must hold a value that can be
            // assigned to a string.
            this.DSPER = this.MessageBody.SubMessageBody[1].Message;
            this.TOTSMP = this.MessageBody.SubMessageBody[2].Message;
            this.REPGSZ = this.MessageBody.SubMessageBody[3].Message;
            //subList
            this.MessageBody.SubMessageBody[4].SubMessageBody.ForEach(t => SVID.Add((Object)t.Message));
        }

        public S2F23()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // SVID is initialized where it is declared, so an instance made with the empty
                // constructor encodes an empty nested list when no SVIDs are added.
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody> {
                        new MessageBody{
                            // Every scalar, including each SVID entry, must be non-null here,
                            // since its format code comes from GetType().
                            FormatCode =this.TRID.GetType().TypeToFormatCode(),
                            Message = this.TRID
                        },
                        new MessageBody
                        {
                            FormatCode = this.DSPER.GetType().TypeToFormatCode(),
                            Message=this.DSPER
                        },
                        new MessageBody
                        {
                            FormatCode = this.TOTSMP.GetType().TypeToFormatCode(),
                            Message=this.TOTSMP
                        },
                        new MessageBody
                        {
                            FormatCode = this.REPGSZ.GetType().TypeToFormatCode(),
                            Message=this.REPGSZ
                        },
                        new MessageBody
                        {
                            SubMessageBody = this.SVID.Select(t =>new MessageBody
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
