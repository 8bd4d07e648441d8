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
            return str == "OK";
        }
        public static string BoolToResult(this bool val)
        {
            return val ? "OK" : "NG";
        }


        public static List<byte> CommandWarp(this string str)
        {
            var list = Encoding.ASCII.GetBytes(str).ToList();
            list.Insert(0, 2);
            list.Add(3);
            return list;
        }

        public static DateTime DateTimePares(this string str)
        {
            if (DateTime.TryParseExact(str, "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out var dateTime))
            {
                return dateTime;
            }
            else
            {
                throw new Exception("日期格式错误");
            }
        }
    }
}
