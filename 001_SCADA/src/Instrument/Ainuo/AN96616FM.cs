/*
 * Reads a safety tester's whole status frame on each scan and spreads the results of up to seven
 * test types over named listen registers. OnScan sends an address-tagged request and accepts only
 * a 193-byte reply. It decodes the run state from a fixed position and tracks it in
 * AN96616RunState. Only when that state moves from Testing to Finish does it cut the frame into
 * seven 23-character blocks, parse and scale their numeric fields into the matching registers, and
 * raise TestFinish. The constructor adds every register up front, so names used in OnScan must
 * match those added there.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace SCADA.Instrument.Ainuo
{
    /// <summary>
    /// 艾诺AN96616FM安规测试仪
    /// </summary>
    [DisplayName("艾诺 AN96616FM")]
    [Description("艾诺 AN96616FM,默认串口通信,参数 9600,N,8,1")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.One)]
    public class AN96616FM : BaseDevice
    {
        /// <summary>
        /// Holds the last decoded run state; OnScan compares it with the newly read state to detect
        /// the end of a test.
        /// </summary>
        private AN96616RunState _AN96616RunState;

        /// <summary>
        /// Raised with null event args once for each Testing-to-Finish transition seen by OnScan,
        /// after the registers hold the new results.
        /// </summary>
        public event EventHandler<EventArgs> TestFinish;

        public AN96616FM(IComm comm, int address)
        {
            ListenReg.Add("GroundingAmps", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "A", Annotation = "接地电流" }, RegName = "GroundingAmps" });
            ListenReg.Add("GroundingResistance", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "mΩ", Annotation = "接地电阻" }, RegName = "GroundingResistance" });
            // All Result registers share one code set, 0 not judged, 1 OK, 2 NG, 3 PT, 4 NG, taken
            // from the last character of the matching block.
            ListenReg.Add("GroundingResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "接地结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "GroundingResult" });
            ListenReg.Add("InsulatedVoltage", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "绝缘电压" }, RegName = "InsulatedVoltage" });
            ListenReg.Add("InsulatedResistance", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "MΩ", Annotation = "绝缘电阻" }, RegName = "InsulatedResistance" });
            ListenReg.Add("InsulatedResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "绝缘结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "InsulatedResult" });
            ListenReg.Add("PunctureVoltage", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "耐压电压" }, RegName = "PunctureVoltage" });
            ListenReg.Add("PunctureAmps", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "mA", Annotation = "耐压电流" }, RegName = "PunctureAmps" });
            ListenReg.Add("PunctureResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "耐压结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "PunctureResult" });
            ListenReg.Add("LeakVoltage", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "泄漏电压" }, RegName = "LeakVoltage" });
            ListenReg.Add("LeakAmps", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "mA", Annotation = "泄漏电流" }, RegName = "LeakAmps" });
            ListenReg.Add("LeakResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "泄漏结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "LeakResult" });
            ListenReg.Add("Voltage", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "电压" }, RegName = "Voltage" });
            ListenReg.Add("Amps", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "A", Annotation = "电流" }, RegName = "Amps" });
            ListenReg.Add("Power", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "W", Annotation = "功率" }, RegName = "Power" });
            ListenReg.Add("PowerFactor", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "", Annotation = "功率因素" }, RegName = "PowerFactor" });
            ListenReg.Add("PowerResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "功率结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "PowerResult" });
            ListenReg.Add("StartVoltage", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "启动电压" }, RegName = "StartVoltage" });
            ListenReg.Add("StartAmps", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "A", Annotation = "启动电流" }, RegName = "StartAmps" });
            ListenReg.Add("StartResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "启动结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "StartResult" });
            ListenReg.Add("DirectPunctureVoltage", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "直流耐压电压" }, RegName = "DirectPunctureVoltage" });
            ListenReg.Add("DirectPunctureAmps", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Float, Unit = "V", Annotation = "直流耐压电流" }, RegName = "DirectPunctureAmps" });
            ListenReg.Add("DirectPunctureResult", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.Default, Unit = "", Annotation = "直耐结果 0 未判断 1 OK  2 NG 3 PT 4 NG" }, RegName = "DirectPunctureResult" });
            ListenReg.Add("InstrumentStatus", new RegInfo { Comment = new RegAnnotation { ViewType = RegViewType.String, Unit = "", Annotation = "仪器状态" }, RegName = "InstrumentStatus" });

            DeviceAddress = address;
            Comm = comm;
            if (comm != null)
            {
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            }
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {

        }

        /// <summary>
        /// A null or empty address means 0; any other text must parse as an integer, or int.Parse
        /// throws.
        /// </summary>
        public AN96616FM(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        private AN96616RunState AN96616RunState
        {
            get { return _AN96616RunState; }
            set
            {
                // Notification is raised only on an actual change, so repeated scans in the same
                // state stay quiet.
                if (value != _AN96616RunState)
                {
                    _AN96616RunState = value;
                    OnPropertyChanged("AN96616RunState");
                }
            }
        }
        protected override bool OnScan()
        {
            // The request is '{', the address as three digits, "000" and '}'; e.g. address 5 gives
            // "{005000}". The reply is read until the closing '}' (0x7D). With Comm null, Result
            // is null and the scan returns false.
            List<byte> Result = Comm?.ReadBytes($"{{{DeviceAddress:D3}000}}".ToByteList(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x7D } });
            // Only a reply of exactly 193 bytes is decoded. Any other length, including an empty
            // reply, returns false and leaves every register as it was.
            if (Result?.Count == 193)
            {
                string ResultString = Result.ListToString();
                //是否在输入密码状态
                string InstrumentStatus = ResultString.Substring(ResultString.Length - 4, 1);
                // The state character sits fourth from the end, at index 189 of 193. A '?' means
                // the instrument is waiting for a password, and the frame is not decoded further.
                if (InstrumentStatus != "?")
                {
                    // Any other character is parsed as a digit and cast to AN96616RunState. The
                    // switch only sets the status text, which stays unchanged for values outside
                    // the five named states.
                    AN96616RunState NewRunStatus = (AN96616RunState)int.Parse(InstrumentStatus);

                    switch (NewRunStatus)
                    {
                        case AN96616RunState.GroupSetting:
                            ListenReg["InstrumentStatus"].StringValue = "设置测试组";
                            break;
                        case AN96616RunState.Testing:
                            ListenReg["InstrumentStatus"].StringValue = "正在测试";
                            break;
                        case AN96616RunState.Finish:
                            ListenReg["InstrumentStatus"].StringValue = "测试结束";
                            break;
                        case AN96616RunState.Setting:
                            ListenReg["InstrumentStatus"].StringValue = "设置仪器";
                            break;
                        case AN96616RunState.Standby:
                            ListenReg["InstrumentStatus"].StringValue = "待机状态";
                            break;
                        default:
                            break;
                    }
                    // Results are decoded only on the Testing-to-Finish edge; in every other case
                    // the new state is stored and the scan ends here. Because the state is saved
                    // before decoding, later Finish scans return early, so each finished test is
                    // parsed and reported once.
                    if (AN96616RunState != AN96616RunState.Testing || NewRunStatus != AN96616RunState.Finish)
                    {
                        AN96616RunState = NewRunStatus;
                        return true;
                    }
                    AN96616RunState = NewRunStatus;
                }
                else
                {
                    // AN96616RunState is left as it was while in password mode.
                    ListenReg["InstrumentStatus"].StringValue = "?密码输入状态";
                    return true;
                }
                List<string> EachTestItemData = new List<string>();
                List<List<int>> DistrubtionTestData = new List<List<int>>();
                for (int i = 0; i < 7; i++)
                {
                    // Block i starts at character 5 + 23*i, so the seven blocks cover characters 5
                    // to 165; e.g. block 2 spans characters 51 to 73.
                    string data = ResultString.Substring(5 + i * 23, 23);
                    EachTestItemData.Add(data);
                    // items[0] is the block's one-digit test type, which selects the registers
                    // this block feeds below.
                    List<int> items = new List<int>
                    {
                        int.Parse(data.Substring(0, 1))
                    };
                    for (int j = 0; j < 5; j++)
                    {
                        // Five 4-character fields follow at block offsets 1, 5, 9, 13 and 17 and
                        // become items[1] to items[5].
                        string itemTextData = data.Substring(1 + j * 4, 4);
                        if (Regex.IsMatch(itemTextData, @"\d{4}"))
                        {
                            items.Add(int.Parse(itemTextData));
                        }
                        else
                        {
                            // A field that isn't four digits is read from its first run of digits.
                            // If that run has exactly three digits, the first character's code
                            // minus '0' counts thousands; e.g. ":123" gives 10*1000 + 123 = 10123.
                            // Any other shape stores 0 and writes a trace error, so one bad field
                            // does not stop the scan.
                            string digits = Regex.Match(itemTextData, @"\d{1,}").Value;
                            if (digits.Length == 3)
                            {
                                int itemdata = itemTextData[0] - '0';
                                items.Add((int)(itemdata * Math.Pow(10, digits.Length)) + int.Parse(digits));
                            }
                            else
                            {
                                items.Add(0);
                                System.Diagnostics.Trace.TraceError(itemTextData + " int parse fail");
                            }
                        }
                    }
                    // The block's last two characters become items[6] and items[7]; items[7] is
                    // the judgement code written to each Result register.
                    items.Add(int.Parse(data.Substring(21, 1)));
                    items.Add(int.Parse(data.Substring(22, 1)));
                    DistrubtionTestData.Add(items);
                }
                foreach (var item in DistrubtionTestData)
                {
                    // Each test type maps to fixed registers with fixed scaling; e.g. type 1 with
                    // fields 2500 and 0123 gives 25.00 A and 12.3 mΩ. A type outside 1 to 7 is
                    // skipped, and registers of types missing from the frame keep their previous
                    // values.
                    if (item[0] == 1)
                    {
                        ListenReg["GroundingAmps"].Float = item[1] / 100.0f;
                        ListenReg["GroundingResistance"].Float = item[2] / 10.0f;
                        ListenReg["GroundingResult"].Value = item[7];
                    }
                    else if (item[0] == 2)
                    {
                        ListenReg["InsulatedVoltage"].Float = item[1];
                        ListenReg["InsulatedResistance"].Float = item[2] / 10.0f;
                        ListenReg["InsulatedResult"].Value = item[7];
                    }
                    else if (item[0] == 3)
                    {
                        ListenReg["PunctureVoltage"].Float = item[1];
                        ListenReg["PunctureAmps"].Float = item[2] / 100.0f;
                        ListenReg["PunctureResult"].Value = item[7];
                    }
                    else if (item[0] == 4)
                    {
                        ListenReg["LeakVoltage"].Float = item[1] / 10.0f;
                        ListenReg["LeakAmps"].Float = item[2] / 1000.0f;
                        ListenReg["LeakResult"].Value = item[7];
                    }
                    else if (item[0] == 5)
                    {
                        // Type 5 is the only block that uses fields 3 and 4, for power (÷10) and
                        // power factor (÷1000). Field 5 and items[6] are never written to a
                        // register.
                        ListenReg["Voltage"].Float = item[1] / 10.0f;
                        ListenReg["Amps"].Float = item[2] / 1000.0f;
                        ListenReg["Power"].Float = item[3] / 10.0f;
                        ListenReg["PowerFactor"].Float = item[4] / 1000.0f;
                        ListenReg["PowerResult"].Value = item[7];
                    }
                    else if (item[0] == 6)
                    {
                        ListenReg["StartVoltage"].Float = item[1] / 10.0f;
                        ListenReg["StartAmps"].Float = item[2] / 100.0f;
                        ListenReg["StartResult"].Value = item[7];
                    }
                    else if (item[0] == 7)
                    {
                        // Type 7 values are stored without scaling.
                        ListenReg["DirectPunctureVoltage"].Float = item[1];
                        ListenReg["DirectPunctureAmps"].Float = item[2];
                        ListenReg["DirectPunctureResult"].Value = item[7];
                    }
                }
                TestFinish?.Invoke(this, null);
                return true;
            }
            return false;
        }
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Writes are reported as successful without anything being sent to the instrument.
            return (ExecuteResult<bool>)true;
        }
    }
}
