/*
 * Reads the AC, DC and insulation test setup of one test step from the instrument and packs it
 * into a HipotParameter, using one line-feed-terminated query and reply per value. ReadParameter
 * builds a tree of SCPICmd nodes under FUNC, SOURce and STEP. For each test mode it reuses the
 * same leaf commands by re-pointing their ParentCmd before that group of reads. Each read goes
 * through ReadPara. Any exception during the sequence makes the whole call return null instead of
 * a partly filled result, including a request that isn't an AIP7130Request.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Instrument.InstrumentType.Safety;
using SCADA.Instrument.SCPI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.Instrument.AIP
{
    /// <summary>
    /// 艾普 AIP7130
    /// </summary>
    [DisplayName("艾普 AIP7130")]
    [Description("艾普 AIP7130,默认串口通信,参数 9600,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.One)]
    public class AIP7130 : BaseInstrument
    {
        public AIP7130(IComm commWay, int deviceAddress) : base(commWay, deviceAddress)
        {
        }

        public override InstrumentResponsePara ReadParameter(InstrumentRequestPara para)
        {
            try
            {
                // The three sub-parameter objects are created first so the reads below can assign
                // straight into HipotAC, HipotDC and HipotIR.
                HipotParameter Para = new HipotParameter(this) { HipotAC = new HipotAC(this), HipotDC = new HipotDC(this), HipotIR = new HipotIR(this) };

                SCPICmd FuncCmd = new SCPICmd("FUNC");

                SCPICmd SourceCmd = new SCPICmd("SOURce") { ParentCmd = FuncCmd };
                // The step number comes from the request's Channel, so para must be an
                // AIP7130Request. Any other type throws InvalidCastException here, and the catch
                // returns null.
                SCPICmd StepCmd = new SCPICmd("STEP") { ParentCmd = SourceCmd, Parameter = ((AIP7130Request)para).Channel };

                SCPICmd AcCmd = new SCPICmd("AC") { ParentCmd = StepCmd };
                SCPICmd DcCmd = new SCPICmd("DC") { ParentCmd = StepCmd };
                SCPICmd IrCmd = new SCPICmd("IR") { ParentCmd = StepCmd };
                #region 交流耐压测试参数
                // These leaf commands start under AcCmd and are the same objects later moved under
                // DC and IR, so every AC read must finish before their parents change.
                SCPICmd VoltageCmd = new SCPICmd("VOLT") { ParentCmd = AcCmd };
                SCPICmd UpperCommand = new SCPICmd("UPPC") { ParentCmd = AcCmd };
                SCPICmd TestTimeCommand = new SCPICmd("TTIM") { ParentCmd = AcCmd };
                SCPICmd LowCommand = new SCPICmd("LOWC") { ParentCmd = AcCmd };
                SCPICmd RaiseTimeCommand = new SCPICmd("RTIM") { ParentCmd = AcCmd };
                SCPICmd FallTimeCommand = new SCPICmd("FTIM") { ParentCmd = AcCmd };
                SCPICmd FrequencyCommand = new SCPICmd("FREQ") { ParentCmd = AcCmd };
                SCPICmd ARCCurrentCommand = new SCPICmd("ARC") { ParentCmd = AcCmd };
                Para.HipotAC.Voltage = ReadPara<double>(VoltageCmd);
                Para.HipotAC.UpperCurrent = ReadPara<double>(UpperCommand);
                Para.HipotAC.TestTime = ReadPara<double>(TestTimeCommand);
                Para.HipotAC.LowCurrent = ReadPara<double>(LowCommand);
                Para.HipotAC.RaiseTime = ReadPara<double>(RaiseTimeCommand);
                Para.HipotAC.FallTime = ReadPara<double>(FallTimeCommand);
                Para.HipotAC.Frequence = ReadPara<double>(FrequencyCommand);
                Para.HipotAC.ARCCurrent = ReadPara<double>(ARCCurrentCommand);
                #endregion
                #region 直流耐压测试参数
                // Re-pointing the parents moves each existing leaf under the DC node, so the next
                // reads query the DC values of the same step. FREQ is not moved, and WTIM exists
                // only for DC.
                VoltageCmd.ParentCmd = DcCmd;
                UpperCommand.ParentCmd = DcCmd;
                TestTimeCommand.ParentCmd = DcCmd;
                LowCommand.ParentCmd = DcCmd;
                RaiseTimeCommand.ParentCmd = DcCmd;
                FallTimeCommand.ParentCmd = DcCmd;
                ARCCurrentCommand.ParentCmd = DcCmd;
                SCPICmd WaitCommand = new SCPICmd("WTIM"){ ParentCmd = DcCmd};
                Para.HipotDC.Voltage = ReadPara<double>(VoltageCmd);
                Para.HipotDC.UpperCurrent = ReadPara<double>(UpperCommand);
                Para.HipotDC.TestTime = ReadPara<double>(TestTimeCommand);
                Para.HipotDC.LowCurrent = ReadPara<double>(LowCommand);
                Para.HipotDC.RaiseTime = ReadPara<double>(RaiseTimeCommand);
                Para.HipotDC.FallTime = ReadPara<double>(FallTimeCommand);
                Para.HipotDC.WaitTime = ReadPara<double>(WaitCommand);
                Para.HipotDC.ARCCurrent = ReadPara<double>(ARCCurrentCommand);
                #endregion
                #region 绝缘测试参数
                // The leaves are re-rooted the same way under IrCmd. Only six values are read for
                // insulation, so ARCCurrentCommand is moved but never queried, and HipotIR gets no
                // arc, wait or frequency value.
                VoltageCmd.ParentCmd = IrCmd;
                UpperCommand.ParentCmd = IrCmd;
                TestTimeCommand.ParentCmd = IrCmd;
                LowCommand.ParentCmd = IrCmd;
                RaiseTimeCommand.ParentCmd = IrCmd;
                FallTimeCommand.ParentCmd = IrCmd;
                ARCCurrentCommand.ParentCmd = IrCmd;
                Para.HipotIR.Voltage = ReadPara<double>(VoltageCmd);
                Para.HipotIR.UpperCurrent = ReadPara<double>(UpperCommand);
                Para.HipotIR.TestTime = ReadPara<double>(TestTimeCommand);
                Para.HipotIR.LowCurrent = ReadPara<double>(LowCommand);
                Para.HipotIR.RaiseTime = ReadPara<double>(RaiseTimeCommand);
                Para.HipotIR.FallTime = ReadPara<double>(FallTimeCommand);
                #endregion
                return Para;
            }
            catch (Exception)
            {
                // Any failure, from the cast to a reply that won't convert, discards everything
                // read so far, so callers must treat null as a failed read.
                return null;
            }


        }


        /// <summary>
        /// 读取单条数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private T ReadPara<T>(SCPICmd cmd)
        {
            // With no link, nothing is sent and default(T) is returned, which is 0.0 for double
            // and cannot be told apart from a real zero reading.
            if (Comm != null)
            {
                // A query is the command text with '?' appended and a line feed (0x0A) as
                // terminator. The reply is read until the same 0x0A end flag.
                List<byte> WriteData = (cmd.ToString() + "?").ToByteList();
                WriteData.Add(0x0A);
                List<byte> ResponseData = Comm.ReadBytes(WriteData, new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0A } });
                // An empty reply only logs a debug line and falls through to default(T), so it
                // does not abort ReadParameter.
                if (ResponseData.Count <= 0)
                {
                    ScadaExtersion.PrintDebugLine(Comm.CommInfo.ToString() + "收到的数据为空");
                }
                else
                {
                    // The reply is made into a string with ListToString, trimmed of surrounding
                    // whitespace such as the line feed, then converted with Convert.ChangeType.
                    // Text that isn't a valid value for T throws here.
                    return (T)Convert.ChangeType(ResponseData.ListToString().Trim(), typeof(T));
                }
            }
            return default(T);
        }

        public override InstrumentResponsePara ReadResult(InstrumentRequestPara para)
        {
            return base.ReadResult(para);
        }

    }
    /// <summary>
    /// 艾普7130请求参数
    /// </summary>
    public class AIP7130Request : InstrumentRequestPara
    {
        /// <summary>
        /// 测试通道
        /// </summary>
        public int Channel { get; set; }
        /// <summary>
        /// Returns null. The only data this request adds is Channel, which ReadParameter reads
        /// directly instead of through an encoded byte list.
        /// </summary>
        public override List<byte> Encoding()
        {
            return null;
        }
    }
}
