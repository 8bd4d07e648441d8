/*
 * Extension helpers shared by the NXT command classes: result words, STX/ETX framing, 14-digit
 * timestamps and filling objects from tab-separated lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    static class NXTHelper
    {
        public static bool ResultToBool(this string str)
        {
            // Case-sensitive: only the exact text OK gives true; ok, NG, an empty string or null
            // give false.
            return str == "OK";
        }
        public static string BoolToResult(this bool val)
        {
            return val ? "OK" : "NG";
        }


        public static List<byte> CommandWarp(this string str)
        {
            // Encoding.ASCII turns any character outside ASCII into a question mark.
            var list = Encoding.ASCII.GetBytes(str).ToList();
            // Byte 2 (STX) goes in front and byte 3 (ETX) at the end; the 3 is the end flag
            // NXTHostInteface waits for.
            list.Insert(0, 2);
            list.Add(3);
            return list;
        }

        public static DateTime DateTimePares(this string str)
        {
            // Needs exactly 14 digits laid out as yyyyMMddHHmmss; anything else throws instead of
            // returning a default.
            if (DateTime.TryParseExact(str, "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out var dateTime))
            {
                return dateTime;
            }
            else
            {
                throw new Exception("日期格式错误");
            }
        }

        /// <summary>
        /// 一行 \t 分隔的字段依次填入 target 的各名属性(时间按 yyyyMMddHHmmss)
        /// </summary>
        public static T Fill<T>(this T target, string line, params string[] names)
        {
            var vals = line.Split('\t');
            // Stops at the shorter of names and fields, so extra fields are ignored and missing
            // ones leave the property at its default.
            for (int i = 0; i < names.Length && i < vals.Length; i++)
            {
                // A name that is not a public property gives null here, and the next line then
                // throws.
                var p = typeof(T).GetProperty(names[i]);
                // ChangeType throws FormatException when the text does not parse, e.g. abc for an
                // int property.
                p.SetValue(target, p.PropertyType == typeof(DateTime) ? vals[i].DateTimePares() : Convert.ChangeType(vals[i], p.PropertyType));
            }
            return target;
        }

        /// <summary>
        /// 明细行按属性声明顺序填入新对象, 与明细类 ToString 的顺序一致
        /// </summary>
        public static T ToInfo<T>(this string line) where T : new()
        {
            // Takes every public property, inherited ones included, in the order GetProperties
            // returns them.
            return new T().Fill(line, typeof(T).GetProperties().Select(p => p.Name).ToArray());
        }
    }
}
