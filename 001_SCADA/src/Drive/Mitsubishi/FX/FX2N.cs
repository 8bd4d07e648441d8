/*
 * Declares the FX2N driver and the register areas every derived FX model starts from. The
 * constructor fills RegAreas with bit areas X, Y, M, S, T and C, word areas D and TC, and a bit
 * view of D written as word.bit. It also adds CC, split into a 16-bit area for 0–199 and a 32-bit
 * area for 200–255, the same split BaseFxPLC.GetRegistersByRangeName applies. Each area's
 * OnceReadCnt comes from MaxPackageWordLength: taken as is for word areas and times 16 for bit
 * areas.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.Mitsubishi.FX
{
    /// <summary>
    /// 三菱FX2N
    /// </summary>
    [Company("三菱电机(Mitsubishi)"), DisplayName("三菱FX2N CPU"), Description("三菱FX2N通信,可以通过编程口通信,默认串口通信,参数 9600,E,7,1"), DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class FX2N : BaseFxPLC
    {
        /// <summary>
        /// Opens the named port at 9600 baud, even parity and 7 data bits with device address 1;
        /// SerialPort's default of one stop bit completes the 9600,E,7,1 setting.
        /// </summary>
        public FX2N(string portName) : this(new SerialComm(new SerialPort(portName, 9600, Parity.Even, 7)), 1)
        {
        }

        public FX2N(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// Words per request. The constructor reads it through the virtual getter, so an override
        /// such as FX3GA's 64 is already in force when the areas are built, while a later
        /// assignment does not change them.
        /// </summary>
        protected virtual int MaxPackageWordLength {get;set;} = 32;

        public FX2N(IComm commWay, int address) : base(commWay, address)
        {
            FxType = FxType.FX2N;
            TargetDevice = "FX2N/FX2NC";
            this.Comm = commWay;

            // X and Y are the only areas here marked OCT, so their numbers are read as octal and
            // X10 follows X7.
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.X.ToString(),
                AreaDescription=$"输入继电器(X)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType =AddressType.OCT,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.X.ToString() + 1 ,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }
            });

            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.Y.ToString(),
		        AreaDescription=$"输出继电器(Y)",
				AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                 AddressType = AddressType.OCT,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.Y.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }

            });
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.M.ToString(),
            AreaDescription=$"内部继电器(M)",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.M.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 3071) }

            });
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.S.ToString(),
		            AreaDescription=$"状态继电器(S)",
					AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.S.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 999) }

            });
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.T.ToString(),
		        AreaDescription=$"定时器(T)",
				AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.T.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }

            });
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.C.ToString(),
		        AreaDescription=$"计数器(C)",
				AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.C.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }

            });

            // D appears twice under the same AreaName. The bit entry below is the one whose
            // AddressType is MixHex, which BaseFxPLC tests to choose read-modify-write access.
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.D.ToString(),
		        AreaDescription=$"数据寄存器(D)",
				AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength,
                RegSample = FxAddressType.D.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 7999) }

            });

            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.D.ToString(),
		        AreaDescription=$"数据寄存器(D)位",
				AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength * 16,
                RegSample = FxAddressType.D.ToString() + "1.0~1.F",
                RegRanges = new List<RegRange>() { new RegRange(0, 7999) }

            });


            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.TC.ToString(),
		        AreaDescription=$"定时器当前值(TC)",
				AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength,
                RegSample = FxAddressType.TC.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }

            });

            // CC numbers 0–199 are 16-bit Word registers here, and 200–255 are 32-bit DoubleWord
            // registers in the next entry.
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.CC.ToString(),
		    AreaDescription=$"计数器当前值(CC0~199)",
				AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength,
                RegSample = FxAddressType.CC.ToString() + 1,
                RegRanges = new List<RegRange>() { new RegRange(0, 199) }

            });
            // GetRegistersByRangeName finds this entry by AreaName and AddressLayoutInt32 and
            // attaches it to every CC number of 200 or more.
            RegAreas.Add(new RegArea()
            {
                AreaName = FxAddressType.CC.ToString(),
		        AreaDescription=$"计数器当前值(CC200~255)",
				AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                FourByteSeq = FourByteSeq.CDAB,
                ASCIITowByteSeq = TowByteSeq.AB,
                ASCIIFourByteSeq = FourByteSeq.CDAB,
                OnceReadCnt = MaxPackageWordLength,
                RegSample = FxAddressType.CC.ToString() + 200,
                RegRanges = new List<RegRange>() { new RegRange(200, 255) }

            });


        }

    }
}
