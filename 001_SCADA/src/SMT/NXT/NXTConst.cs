/*
 * Holds string constants for the keep-alive exchange; nameof makes each value equal to its own
 * identifier, letter case included.
 */
namespace SCADA.SMT.NXT
{
    public class NXTConst
    {
        #region KEEPALIVE_ACTIVE

        /// <summary>
        /// 通讯检查
        /// </summary>
        public const string KEEPALIVE = nameof(KEEPALIVE);

        /// <summary>
        /// 通讯检查
        /// </summary>
        public const string KEEPAlIVE_ACK = nameof(KEEPAlIVE_ACK);


        #endregion

    }
}
