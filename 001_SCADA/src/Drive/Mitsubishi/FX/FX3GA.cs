/*
 * Driver for the FX3U/FX3G/FX3S family under the FX3GA name. It starts from the FX2N areas,
 * reports FxType.FX3U, raises the package size to 64 words, and adds the extension register R as a
 * word area and a word.bit area.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.Mitsubishi.FX {
	using Attr;
	using Comm;
	/// <summary>
	/// 三菱FX3GA
	/// </summary>
    [Company("三菱电机(Mitsubishi)"), DisplayName("三菱FX3GA CPU"), Description("三菱FX3GA 通信,可以通过编程口通信,默认串口通信,参数 9600,E,7,1"), DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class FX3GA : FX2N {
        public FX3GA(string comName) : this(new SerialComm(new SerialPort(comName, 9600, Parity.Even, 7)), 1) {
        }


        public FX3GA(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address)) {
        }

        /// <summary>
        /// Its initializer runs before the FX2N constructor body, so all inherited areas are built
        /// with OnceReadCnt 64 for words and 1024 for bits rather than 32 and 512.
        /// </summary>
        protected override int MaxPackageWordLength { get; set; } = 64;

        public FX3GA(IComm CommWay, int Address) : base(CommWay, Address) {
            FxType = FxType.FX3U;
            TargetDevice = "FX3U/FX3G/FX3S";
            // Init runs after the FX2N areas exist, so the R areas are appended after them.
            Init();
        }

        private void Init() {

            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.R.ToString(),
                AreaDescription = "扩展寄存器(R)",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength,
                RegSample = FxAddressType.R.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 32768) }
            });


            // As with the D bit entry, MixHex lets BaseFxPLC treat a name such as R1.0 as a bit
            // inside word R1.
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.R.ToString(),
                AreaDescription = "扩展寄存器(R)位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.R.ToString() + "1.0",
                RegRanges = new List<RegRange>() { new RegRange(0, 32768) }

            });

           
        }
    }
}
