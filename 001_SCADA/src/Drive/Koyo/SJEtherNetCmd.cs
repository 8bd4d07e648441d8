/*
 * Provides a Koyo Ethernet command whose Encoding returns SendByte as already set, and
 * CommandIndex is not read here.
 */
using System.Collections.Generic;

namespace SCADA.Drive.Koyo
{
    public class SJEtherNetCmd : BaseCmd
    {
        #region Properties

        public int CommandIndex { get; set; }

        #endregion

        /// <summary>
        /// 以太网驱动尚未编写,只返回已设置的发送字节
        /// </summary>
        public override List<byte> Encoding() => SendByte;
    }
}
