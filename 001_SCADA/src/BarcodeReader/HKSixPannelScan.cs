/*
 * Parses each text frame from a six-sided scanning tunnel into size and weight registers plus a
 * barcode, then raises the base class's barcode event. The constructor registers four read-only
 * listen registers that OnDataReceived later fills by name, so the keys added there must match the
 * keys indexed there. OnScan starts a reading by sending one byte, and the answer comes back
 * through OnDataReceived.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;

namespace SCADA.BarcodeReader
{
    [Company("扫码枪(BarcodeScanner)")]
    [DisplayName("海康六面扫"), Description("此协议支持海康里面扫,一般以LR(0x0A)或者是 CR(0x0D)、LR(0x0A) 结尾")]
    public class HKSixPannelScan : BarcodeReader
    {
        public HKSixPannelScan(IComm comm, int address) : base(comm, address)
        {
            // Length, Width and Height are held in millimetres and Weight in grams, because
            // OnDataReceived multiplies the reported weight by 1000 before storing it.
            ListenReg.Add("Length", new RegInfo
            {
                RegName = "Length",
                Protocol = this,
                Comment = new RegAnnotation
                {
                    RegName = "Length",
                    ViewType = RegViewType.Default,
                    Annotation = "长度",
                    Unit = "mm",
                    IsReadOnly = true
                }
            });
            ListenReg.Add("Width", new RegInfo
            {
                RegName = "Width",
                Protocol = this,
                Comment = new RegAnnotation
                {
                    RegName = "Width",
                    ViewType = RegViewType.Default,
                    Annotation = "宽度",
                    Unit = "mm",
                    IsReadOnly = true
                }
            });
            ListenReg.Add("Height", new RegInfo
            {
                RegName = "Height",
                Protocol = this,
                Comment = new RegAnnotation
                {
                    RegName = "Height",
                    ViewType = RegViewType.Default,
                    Annotation = "高度",
                    Unit = "mm",
                    IsReadOnly = true
                }
            });
            ListenReg.Add("Weight", new RegInfo
            {
                RegName = "Weight",
                Protocol = this,
                Comment = new RegAnnotation
                {
                    RegName = "Weight",
                    ViewType = RegViewType.Default,
                    Annotation = "重量",
                    Unit = "g",
                    IsReadOnly = true
                }
            });
        }
        //如果不清楚接受数据帧的格式,只需改动一下函数即可
        protected override void OnDataReceived(object sender, DataReceivedEventArg e)
        {
            try
            {
                // Trim drops the closing CR/LF before the split on commas. For example,
                // "001A:ABC123,300,200,150,1.25" gives five fields: Length 300, Width 200, Height
                // 150 and Weight (int)(1.25*1000) = 1250.
                var strs = e.ReceiveMsg.Trim().Split(',');
                // With fewer than five fields the size and weight registers keep their previous
                // values, but the barcode is still taken from the first field.
                if (strs.Length >= 5)
                {
                    ListenReg["Length"].Value = int.Parse(strs[1]);
                    ListenReg["Width"].Value = int.Parse(strs[2]);
                    ListenReg["Height"].Value = int.Parse(strs[3]);
                    ListenReg["Weight"].Value = (int)(double.Parse(strs[4]) * 1000);
                }
                //取得序列号
                var index = MsgExtersion.HexToInt(strs[0].Substring(0, 4));
                // The first four characters of the first field feed the Index register, character
                // five is a separator that Substring(5) skips, and the rest is the barcode, so
                // "001A:ABC123" yields "ABC123". A first field shorter than five characters makes
                // Substring throw, and the catch below logs the error without raising an event.
                ListenReg["Index"].Int32 = index;
                LastBarcode = strs[0].Substring(5);

                base.OnBarcodeReceived(this, new BarcodeReceivedEventArgs
                {
                    TimeStamp = DateTime.Now,
                    Barcode = LastBarcode,
                    OriginalData = LastBarcode.ToByteList()
                });
            }
            catch (Exception ex)
            {
                ScadaExtersion.PrintTraceError($"{ex}");
            }
        }

        protected override bool OnScan()
        {
            //发送一个字节的0触发扫描
            return Comm.SendBytes(new List<byte> { 0 });
        }
    }
}
