/*
 * Regex-based resolver for values that follow a fixed header. The constructor builds Pattern with
 * a lookbehind on the header, and Resolve can put the header back on string results.
 */
using System;
using System.Collections.Generic;

namespace SCADA.LogAnalysis
{
    /// <summary>
    /// 具有固定包头，和数据长度已知的
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FixedHeaderResolver<T> : Resolver<T>
    {
        private string  Header { get; set; }

        private bool ContainHeader { get; set; }
        /// <summary>
        /// 初始化一个具有固定包头，数据包含字符长度已知的解析器
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="header"></param>
        /// <param name="length"></param>
        /// <param name="dataType"></param>
        /// <param name="containHeader"></param>
        public FixedHeaderResolver(string parameterName, string header,int length,
            ResolverDataType dataType = ResolverDataType.VisibleChar, bool containHeader = false) : base(parameterName, dataType)
        {
            if (dataType != ResolverDataType.Numerical)
            {
                // The header goes into the pattern unescaped, so regex metacharacters in it keep
                // their regex meaning. For non-numeric data the value body is repeated exactly
                // length times: header "SN:" and length 4 give "(?<=SN:)" followed by
                // ValueBody{4}.
                Pattern = string.Format("(?<={0}){1}{{{2}}}", header, ValueBody, length);
            }
            else
            {
                Pattern = "(?<=" + header + ")" + ValueBody;// 数值数据长度一般不是已知的，所以固定包头就只有固定包头就足够了
            }
            Header = header;
            ContainHeader = containHeader;
        }
        public override List<T> Resolve()
        {
            // The header is restored only when T is string, so "123" becomes "SN:123"; for other
            // types containHeader has no effect.
            if (typeof(T) == typeof(string) && ContainHeader)
            {
                List<T> resilit = new List<T>();
                foreach (T item in base.Resolve())
                {
                    resilit.Add((T)Convert.ChangeType(Header + Convert.ChangeType(item, typeof(string))?.ToString(), typeof(T)));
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
