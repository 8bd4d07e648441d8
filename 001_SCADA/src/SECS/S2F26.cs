/*
 * Same wire shape as S2F25: both constructors forward to it and this class adds no members.
 */
using System.Collections.Generic;
namespace SCADA.SECS
{
    /// <summary>
    /// 偏移量取得確認
    /// </summary>
    public class S2F26 : S2F25
    {
        public S2F26(List<byte> bytes) : base(bytes)
        {
        }

        public S2F26()
        {
        }
    }
}
