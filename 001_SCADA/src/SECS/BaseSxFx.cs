/*
 * Models a SECS message that is identified by stream and function codes and can be turned into, or
 * read back from, a framed byte packet. Subclasses named like S7F1 get their codes from their own
 * type name through the SxFx setter, and an even function code marks the header as needing no
 * reply. Encoding writes a four-byte big-endian length, then the header, then the body. The byte
 * constructor reads that same layout back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SCADA.SECS
{
    public abstract class BaseSxFx
    {

        public BaseSxFx()
        {
            // Header has to exist before SxFx is set, because the setter writes the code into it.
            this.Header = new MessageHeader();
            this.SxFx = this.GetType().Name;
            // For a type named S6F10 the function code is 10, which is even, so no reply is
            // requested. S6F9 has 9 and keeps the header default.
            if (!string.IsNullOrEmpty(this.SxFx) && this.FunctionCode % 2 == 0)
            {
                Header.RequireReply = false;
            }

        }

        public BaseSxFx(List<byte> bytes):this()
        {
            // The length prefix is big-endian. Reversing it lets BitConverter read it on a
            // little-endian machine, so 00 00 00 0D gives 13.
            this.MessageLength = BitConverter.ToInt32(bytes.Take(4).Reverse().ToArray(), 0);
            // This replaces the header that this() built from the type name with the one held in
            // bytes 4 to 13.
            this.Header = new MessageHeader(bytes.Skip(4).Take(10).ToList());
            this.Body = bytes.Skip(14).ToList();
            // A packet of only the 14 bytes of length and header leaves MessageBody null.
            if (this.Body.Count > 0)
            {
                this.MessageBody = new MessageBody(this.Body);
            }
        }


        public int MessageLength { set; get; }
        private string _SxFx;
        private int _StreamCode;
        /// <summary>
        /// 1~255
        /// </summary>
        internal int StreamCode { get { return _StreamCode; } }

        private int _FunctionCode;
        /// <summary>
        /// 0~255 
        /// </summary>
        internal int FunctionCode { get { return _FunctionCode; } }

        public string SxFx
        {
            get
            {
                return _SxFx;
            }
            set
            {

                // Values that do not match are ignored, and the earlier codes stay. For "S7F1" the
                // lookbehinds yield stream 7 and function 1.
                if (Regex.IsMatch(value, @"S\d{1,}F\d{1,}"))
                {
                    _StreamCode = int.Parse(Regex.Match(value, @"(?<=S)\d{1,}").Value);
                    _FunctionCode = int.Parse(Regex.Match(value, @"(?<=F)\d{1,}").Value);
                    _SxFx = value;
                    this.Header.SxFx = _SxFx;
                }


            }
        }



        /// <summary>
        /// 建構Message內容
        /// </summary>
        public MessageHeader Header;

        /// <summary>
        /// 資料內容
        /// </summary>
        public List<byte> Body { get; protected set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc
        {
            get
            {
                return this.Header.Desc;
            }
        }

        public string Format(int deepth = 0)
        {
            // Len counts the header and body bytes, which is the encoded size minus the length
            // prefix. Calling Encoding here can also build MessageBody in subclasses that create
            // it on demand.
            return $"{(this.Desc ?? this.SxFx)}:{this.SxFx} [Reply={(this.Header?.RequireReply)}] [D={(this.Header.DeviceID)}] [Len={Encoding().Count() - 4}] [SB={Header.SessionID}]\r\n" + this.MessageBody?.Format(deepth + 1).ToString().Trim();
        }


        public MessageBody MessageBody { get; set; }

        /// <summary>
        /// 通訊封包
        /// </summary>
        /// <returns></returns>
        public virtual List<byte> Encoding()
        {
            List<byte> msgbody = new List<byte>();
            List<byte> msgheader = this.Header.Encoding(); //10 Byte
            if (this.MessageBody != null)
            {
                msgbody = this.MessageBody.Encoding();
            }

            // With a 10-byte header and a 3-byte body, total is 13. On a little-endian machine the
            // reversed prefix is 00 00 00 0D.
            var total = (msgheader.Count + msgbody.Count); //訊息長度
            var msgTotalLength = BitConverter.GetBytes(total).ToList().AsEnumerable().Reverse().ToList();

            msgTotalLength.AddRange(msgheader);
            msgTotalLength.AddRange(msgbody);
            return msgTotalLength;
        }


    }


    public class SxFx : BaseSxFx
    {

        public SxFx(string sxfx)
        {
            this.SxFx = sxfx;
            // The type name SxFx does not match the pattern, so the setter ignores this assignment
            // and the code passed in stays.
            this.SxFx = this.GetType().Name;

            if (!string.IsNullOrEmpty(this.SxFx) && this.FunctionCode % 2 == 0)
            {
                Header.RequireReply = false;
            }
        }

        public SxFx(List<byte> bytes) : base(bytes) { }
    }
}
