/*
 * Barcode reader that gets a code by sending a command and waiting for the reply, rather than
 * listening for unsolicited frames.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;

namespace SCADA.BarcodeReader
{
    /// <summary>
    /// 读扫描器--同步方式从发送命令到获取结果是同步的,并且只有一个条码数据的返回
    /// </summary>
    [Company("扫码枪(BarcodeScanner)")]
    [DisplayName("同步读码枪"), Description("此协议支持同步式读码器,读码前先发送命令到读码器")]
    public class SyncBarcodeReader : BarcodeReader
    {
        public SyncBarcodeReader(IComm comm, int address) : base(comm, address)
        {
        }
        /// <summary>
        /// Returns the reply decoded as ASCII, or null when Comm.ReadBytes returns null or an empty
        /// list.
        /// </summary>
        public virtual string ReadBarcode(List<byte> sendCmd, ResponseInfo response)
        {
            var bs = Comm.ReadBytes(sendCmd, response);
            return bs?.Count > 0 ? Encoding.ASCII.GetString(bs.ToArray()) : null;
        }
    }
}
