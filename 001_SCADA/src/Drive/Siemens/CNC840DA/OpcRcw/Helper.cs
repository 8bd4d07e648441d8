/*
 * COM helpers of the OPC AE wrappers: release a held COM object, read out a string enumerator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OPC.Data.Interface;

namespace SCADA.Drive.Siemens.CNC840DA.OpcRcw
{
    internal static class Helper
    {
        public static void ReleaseObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }

        /// <summary>
        /// 取出枚举器中的全部字符串,直到取不到为止
        /// </summary>
        public static string[] GetStringsFromEnum(IEnumString enumerator)
        {
            var strings = new List<string>();
            var buffer = new string[10];
            int fetched;
            do
            {
                enumerator.RemoteNext(buffer.Length, buffer, out fetched);
                strings.AddRange(buffer.Take(fetched));
            } while (fetched > 0);
            return strings.ToArray();
        }
    }
}
