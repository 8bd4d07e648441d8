/*
 * Regex-based resolver for values that end just before a fixed terminator. It mirrors
 * FixedHeaderResolver, using a lookahead instead of a lookbehind.
 */
using System;
using System.Collections.Generic;

namespace SCADA.LogAnalysis
{
    /// <summary>
    /// 具有固定结尾的解析器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FixedTerminatorReslover<T> : Resolver<T>
    {
        /// <summary>
        /// 数据结尾
        /// </summary>
        private string Terminator { get; set; }

        /// <summary>
        /// 是否包含结尾
        /// </summary>
        private bool ContainTerminator { get; set; }


        /// <summary>
        /// 构造一个固定包尾的解析器
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="terminator"></param>
        /// <param name="length"></param>
        /// <param name="dataType"></param>
        /// <param name="containTerminator"></param>
        public FixedTerminatorReslover(string parameterName, string terminator,int length,
            ResolverDataType dataType = ResolverDataType.VisibleChar,
            bool containTerminator = false) : base(parameterName, dataType)
        {
            if (dataType != ResolverDataType.Numerical)
            {
                // The lookahead keeps the terminator out of the match: terminator "V" and length 5
                // give ValueBody{5}(?=V). The terminator is inserted unescaped, so regex
                // metacharacters in it act as regex syntax.
                Pattern = $"{ValueBody}{{{length}}}(?={terminator})";
            }
            else
            {
                // For numerical data the length argument is ignored, and only the lookahead
                // anchors the value.
                Pattern = ValueBody + "(?=" + terminator + ")";
            }
            Terminator = terminator;
            ContainTerminator = containTerminator;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override List<T> Resolve()
        {
            // Only string results get the terminator appended, so a match of "12.5" with "V"
            // becomes "12.5V"; for other T containTerminator is ignored.
            if (typeof(T) == typeof(string) && ContainTerminator)
            {
                List<T> resilit = new List<T>();
                foreach (T item in base.Resolve())
                {
                    resilit.Add((T)Convert.ChangeType(Convert.ChangeType(item, typeof(string))?.ToString() + Terminator, typeof(T)));
                }
                return resilit;
            }
            else
            {
                return base.Resolve();
            }
        }
    }
}
