/*
 * Reuses S2F22 as is: one CMDA item, parsed and encoded by that class.
 */
using System.Collections.Generic;
namespace SCADA.SECS
{
    /// <summary>
    /// 刀具壽命設定確認
    /// </summary>
    public class S2F28 : S2F22
    {
        public S2F28(List<byte> bytes) : base(bytes)
        {
        }

        public S2F28()
        {
        }
    }
}
