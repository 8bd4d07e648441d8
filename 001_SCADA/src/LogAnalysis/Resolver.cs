using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SCADA.LogAnalysis
{
    /// <summary>
    /// 解析的数据类型
    /// </summary>
    public enum ResolverDataType
    {
        /// <summary>
        /// 可见字符(不含空白)
        /// </summary>
        VisibleChar,
        /// <summary>
        /// 数值
        /// </summary>
        Numerical,
        /// <summary>
        /// 所有字符
        /// </summary>
        AllChar
    }

    /// <summary>
    /// 日志文本解析器:在 Body 的每一行中按 Pattern 取出参数值
    /// </summary>
    /// <typeparam name="T">参数值的类型</typeparam>
    public class Resolver<T>
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParameterName { get; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public ResolverDataType DataType { get; }

        /// <summary>
        /// 一个值字符的正则(每种数据类型一个)
        /// </summary>
        protected string ValueBody { get; }

        /// <summary>
        /// 完整的匹配正则,默认是一个或多个值字符
        /// </summary>
        public string Pattern { get; set; }

        /// <summary>
        /// 要解析的文本,每个元素一行
        /// </summary>
        public string[] Body { get; set; }

        /// <summary>
        /// 行内起始字符下标
        /// </summary>
        public int StartIndex { get; set; }

        public Resolver(string parameterName, ResolverDataType dataType)
        {
            ParameterName = parameterName;
            DataType = dataType;
            switch (dataType)
            {
                case ResolverDataType.Numerical:
                    ValueBody = @"[-+]?\d+(?:\.\d+)?";
                    break;
                case ResolverDataType.AllChar:
                    ValueBody = ".";
                    break;
                default:
                    ValueBody = @"[\x21-\x7E]";
                    break;
            }
            Pattern = dataType == ResolverDataType.Numerical ? ValueBody : ValueBody + "+";
        }

        /// <summary>
        /// 在每一行中取出所有匹配的值
        /// </summary>
        public virtual List<T> Resolve()
        {
            return Body.SelectMany(line => Regex.Matches(line, Pattern).Cast<Match>())
                .Select(m => (T)Convert.ChangeType(m.Value, typeof(T)))
                .ToList();
        }
    }
}
