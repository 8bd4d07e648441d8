/*
 * Resolver that takes a fixed-width slice of one line of Body and keeps it only if the slice
 * matches Pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SCADA.LogAnalysis
{
    /// <summary>
    /// 具有固定值的解析器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FixedLocationReslover<T> : Resolver<T>
    {
        private int Len { get; set; }

        private int Line { get; set; }

        /// <summary>
        /// 定义一个固定位置的解析器
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="len"></param>
        /// <param name="line"></param>
        /// <param name="startIndex"></param>
        public FixedLocationReslover(string parameterName,int len, int line = -1, int startIndex = 0) : base(parameterName, ResolverDataType.AllChar)
        {
            Len = len;
            Line = line;
            StartIndex = startIndex;
        }

        public override List<T> Resolve()
        {
            // A negative Line selects the last line, so with three lines -1 reads Body[2]; a Line
            // at or past the line count throws. Substring also throws if the slice runs past the
            // end of the line.
            if (Body.Length <= Line)
            {
                throw new IndexOutOfRangeException("指定行超出范围");
            }
            List<T> resilit = new List<T>();
            string str = Body[Line < 0 ? Body.Length - 1 : Line].Substring(Math.Max(StartIndex, 0), Len);
            if (Regex.IsMatch(str, Pattern))
            {
                // At most one value is returned: the first match, converted to T.
                resilit.Add((T)Convert.ChangeType(Regex.Match(str, Pattern).Value, typeof(T)));
            }
            return resilit;
        }
    }
}
