/*
 * Builds the request bytes for reading one tag, or a slice of an array tag. CreateRequestItem
 * parses "Name(start,end)" into a name, a start index and an element count. Encoding then emits
 * the 0x4C service, the path size, the encoded tag path, an optional array index segment and the
 * 2-byte element count.
 */
using SCADA.Attr;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SCADA.Drive.CIP
{
    class CIPRequestItem
    {
        /// <summary>
        /// 标签名称
        /// </summary>
        public string TagName { get; set; }
        /// <summary>
        /// 起始地址
        /// </summary>
        public Byte StartAddress { get; set; }
        /// <summary>
        /// 读取长度
        /// </summary>
        public int ReadLength { get; set; } = 1;
        
        /// <summary>
        /// 是否是数组
        /// </summary>
        public bool IsArray { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public List<byte> Encoding()
        {
            List<byte> cip = new List<byte>() { 0x4C, 0x00 };
            var tagEncode = CIPEx.EncodeCIPTagName(TagName);
            if (IsArray)
            {
                tagEncode.Add(0x28);
                tagEncode.Add(StartAddress);
            }
            tagEncode.AddRange(BitConverter.GetBytes((ushort)ReadLength));
            // The size counts the path in 2-byte words and excludes the 2-byte element count
            // already appended.
            cip[1] = (byte)((tagEncode.Count - 2) / 2);
            cip.AddRange(tagEncode);
            return cip;
        }
        /// <summary>
        /// 创建请求项
        /// </summary>
        /// <param name="tagPath"></param>
        /// <returns></returns>
        public static CIPRequestItem CreateRequestItem(string tagPath)
        {
            CIPRequestItem item = new CIPRequestItem();
            // Only a trailing "(digits,digits)" is stripped. "Arr(2,5)" gives name "Arr", start 2
            // and length 5 - 2 + 1 = 4, while a plain name reads one element.
            var name = Regex.Replace(tagPath, @"\(\d{1,}\,\d{1,}\)$", "");
            item.TagName = name;
            if (name==tagPath)
            {
                item.StartAddress = 0;
                item.ReadLength = 1;
                return item;
            }
            item.IsArray = true;
            var match =Regex.Matches(tagPath.Replace(name, ""), @"\d{1,}");
            // The start must fit in a byte, so byte.Parse throws for values above 255.
            byte readStart = byte.Parse(match[0].Value);
            int readEnd = int.Parse(match[1].Value);
            item.StartAddress = readStart;
            item.ReadLength = readEnd - readStart + 1;
            return item;
        }


    }
}
