/*
 * Decodes 19-byte result frames from a hipot and insulation tester, delivered through the Comm's
 * DataReceived event, and raises OnParaReceived with a HiPortResutl. The constructor sets the comm
 * to expect 19-byte responses so frames arrive whole. The status letter at byte 1 selects the test
 * type, which value field is filled, and OK or NG. In-progress and standby letters end the handler
 * without raising an event. Length, header and parse failures are reported through ErrorMsg
 * instead.
 */
using SCADA.Comm;
using SCADA.Instrument;
using SCADA.Instrument.InstrumentType.Safety;
using System;
using System.Linq;

namespace SCADA.Instrument.ChangChuang
{
    public class CC7110 : BaseInstrument
    {
        public CC7110(IComm comm, int address) : base(comm, address)
        {
            // Assigning a new list replaces any response infos already set on the comm.
            comm.ResponseInfos = new System.Collections.Generic.List<ResponseInfo> { new ResponseInfo(ResponseType.Length) { Length = 19 } };
        }

        protected override void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            // The result is created up front so that every path reaching the end, including error
            // paths, raises the event with this object.
            HiPortResutl resultResponse = new HiPortResutl(this);
            try
            {
                // The null-conditional operator makes a null data list fail this check and take
                // the length-error branch.
                if (e.ReceivedData?.Count == 19)
                {
                    if (e.ReceivedData[0] == 0xCC)
                    {
                        // The value is parsed before the status is checked. Bytes 11 to 18 go
                        // through ListToString and then double.Parse with the current culture. A
                        // value field that cannot be parsed therefore throws into the catch and is
                        // reported as an error, even for in-progress or standby frames.
                        var testV = double.Parse(ScadaExtersion.ListToString(e.ReceivedData.Skip(11).Take(8)));
                        switch (e.ReceivedData[1])
                        {
                            //O
                            case 0x4F:  //AC OK
                                // For pass codes, AC and DC store the value as leakage current,
                                // and IR stores it as insulation resistance.
                                resultResponse.HipotType = HipotTypes.AC;
                                resultResponse.LeakageCurrent = testV;
                                resultResponse.Resutl = MeasureResult.OK;
                                ScadaExtersion.PrintDebugLine("交流耐压测试合格");
                                break;
                            //P
                            case 0x50:  //DC OK
                                resultResponse.HipotType = HipotTypes.DC;
                                resultResponse.LeakageCurrent = testV;
                                resultResponse.Resutl = MeasureResult.OK;
                                ScadaExtersion.PrintDebugLine("直流耐压测试合格");
                                break;
                            //Q
                            case 0x51: //IR OK
                                resultResponse.HipotType = HipotTypes.IR;
                                resultResponse.InsulationResistance = testV;
                                resultResponse.Resutl = MeasureResult.OK;
                                ScadaExtersion.PrintDebugLine("绝缘电阻测试合格");
                                break;
                            //A
                            case 0x41:  //AC
                                // In-progress and standby codes return here and skip
                                // OnParaReceived, so no result is published until a final code
                                // arrives.
                                ScadaExtersion.PrintDebugLine("交流耐电压测试中");
                                return;
                            //D
                            case 0x44:  //DC
                                ScadaExtersion.PrintDebugLine("直流耐电压测试中");
                                return;
                            //I
                            case 0x49:  //IR
                                ScadaExtersion.PrintDebugLine("绝缘电阻测试中");
                                return;
                            //a
                            case 0x61:  //AC
                                ScadaExtersion.PrintDebugLine("交流耐电压测试待机中");
                                return;
                            //d
                            case 0x64:  //DC
                                resultResponse.HipotType = HipotTypes.IR;
                                ScadaExtersion.PrintDebugLine("直流耐电压测试待机中");
                                return;
                            //i
                            case 0x69:  //IR
                                resultResponse.HipotType = HipotTypes.IR;
                                ScadaExtersion.PrintDebugLine("绝缘电阻测试待机中");
                                return;
                            //H
                            case 0x48:  //AC
                                // Fail codes H, L and B report an AC NG, with the value as leakage
                                // current.
                                resultResponse.HipotType = HipotTypes.AC;
                                resultResponse.LeakageCurrent = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("耐电压测试漏电流超上限");
                                break;
                            //L
                            case 0x4C:  //AC
                                resultResponse.HipotType = HipotTypes.AC;
                                resultResponse.LeakageCurrent = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("耐电压测试漏电流超下限");
                                break;
                            //B
                            case 0x42:  //AC
                                resultResponse.HipotType = HipotTypes.AC;
                                resultResponse.LeakageCurrent = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("耐电压测试崩溃");
                                break;
                            //W
                            case 0x57:
                                resultResponse.HipotType = HipotTypes.IR;
                                resultResponse.LeakageCurrent = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("电弧测试失败");
                                break;
                            //h
                            case 0x68:  //IR
                                // Fail codes h, l and b report an IR NG, with the value as
                                // insulation resistance.
                                resultResponse.HipotType = HipotTypes.IR;
                                resultResponse.InsulationResistance = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("绝缘电阻测试超上限");
                                break;
                            //l
                            case 0x6c:  //IR
                                resultResponse.HipotType = HipotTypes.IR;
                                resultResponse.InsulationResistance = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("绝缘电阻测试超下限");
                                break;
                            //b
                            case 0x62:  //IR
                                resultResponse.HipotType = HipotTypes.IR;
                                resultResponse.InsulationResistance = testV;
                                resultResponse.Resutl = MeasureResult.NG;
                                ScadaExtersion.PrintDebugLine("绝缘电阻测试崩溃");
                                break;
                            // An unknown status letter falls through to OnParaReceived with the
                            // result left as constructed.
                            default: break;
                        }

                    }
                    else
                    {
                        // A wrong first byte is reported with its value as two hex digits.
                        resultResponse.ErrorMsg = $"开头数据不正确,应该受到0xcc 收到的结尾是 0x{e.ReceivedData[0]:X2}";
                    }

                }
                else
                {
                    // This branch also covers null data, not only frames shorter than 19 bytes.
                    resultResponse.ErrorMsg = $"结果不到19字节";
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the event is still raised below.
                resultResponse.ErrorMsg = ex.Message;
            }

            OnParaReceived(resultResponse);
        }
    }
}
