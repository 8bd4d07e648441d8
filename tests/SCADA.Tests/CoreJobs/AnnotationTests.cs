/*
 * Writes annotated registers of a Modbus TCP device in one WriteMulReg call and checks the polled
 * values in their views. HR0 and HR1 are annotated from XML. RegAnnotations entries add strings in
 * four encodings, plus Int32, Short and Double with several byte orders. Write targets may be
 * named by variable or by register. The slave's HR0-HR99 area holds every word these views take.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SCADA.Comm;
using SCADA.DataDictionary;
using SCADA.Drive;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.CoreJobs
{
    public class AnnotationTests
    {
        [Fact]
        public void AnnotatedRegistersAreWrittenAndPolledInTheirViews()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var plc = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR99");
                // HR0 gets Scale 0.1, Offset −10 and unit C under the variable Temp; HR1 gets only
                // the variable Mode.
                plc.SetRegAnnotation(XElement.Parse("<Device><Annotation RegName='HR0' Annotation='温度' Variable='Temp' Scale='0.1' Offset='-10' Unit='C'/>" +
                                                    "<Annotation RegName='HR1' Variable='Mode'/></Device>"));
                // For value 1 both entries match, the enumeration by key and the range from
                // MinValue 1, and the test expects "Run".
                plc.RegAnnotations["HR1"].DataDictionary = new List<DictionaryItem>
                {
                    new DictionaryItem { DictionaryType = DictionaryType.Enumeration, Key = 1, Value = "Run" },
                    new DictionaryItem { DictionaryType = DictionaryType.RangeTable, MinValue = 1, Value = "Fault" },
                };
                var encodings = new[] { StringEncoding.ASCII, StringEncoding.UTF8, StringEncoding.Unicode, StringEncoding.GB2312 };
                for (int i = 0; i < encodings.Length; i++)
                    plc.RegAnnotations["HR" + (10 + 10 * i)] = new RegAnnotation { RegName = "HR" + (10 + 10 * i), ViewType = RegViewType.String, StringLength = 8, StringEncoding = encodings[i] };
                plc.RegAnnotations["HR50"] = new RegAnnotation { RegName = "HR50", ViewType = RegViewType.Int32, ByteSequence = (int)FourByteSeq.CDAB };
                plc.RegAnnotations["HR52"] = new RegAnnotation { RegName = "HR52", ViewType = RegViewType.Int32 };
                plc.RegAnnotations["HR54"] = new RegAnnotation { RegName = "HR54", ViewType = RegViewType.Short, ByteSequence = (int)TowByteSeq.BA };
                plc.RegAnnotations["HR56"] = new RegAnnotation { RegName = "HR56", ViewType = RegViewType.Double, ByteSequence = (int)OCTByteSeq.EFGHABCD };
                plc.BeginListen("HR0,HR1,HR10,HR20,HR30,HR40,HR50,HR52,HR54,HR56", 20);
                Assert.True(TestNet.WaitUntil(() => slaveComm.ConnectState == ConnectStates.Connected, 10000));

                var texts = new[] { "AB12", "Ab12", "温度", "温度" };
                // Temp and Mode are variable names that stand for HR0 and HR1; the other keys are
                // register names.
                var writes = new Dictionary<string, string> { { "Temp", "25.5" }, { "Mode", "1" }, { "HR50", "305419896" }, { "HR52", "305419896" }, { "HR54", "258" }, { "HR56", "1.5" } };
                for (int i = 0; i < texts.Length; i++) writes["HR" + (10 + 10 * i)] = texts[i];
                Assert.True(plc.WriteMulReg(writes));

                // Temp 25.5 is stored as (25.5 − (−10)) / 0.1 = 355. The Reading below gives 355 ×
                // 0.1 − 10 = 25.5 with the unit.
                Assert.Equal(355, (int?)plc.ReadReg("HR0"));
                var reg = plc.ListenReg;
                Assert.True(TestNet.WaitUntil(() => reg["HR56"].Double == 1.5 && reg["HR0"].Value == 355));
                Assert.Equal("25.5 C", reg["Temp"].Reading);
                Assert.Equal("Run", reg["Mode"].Reading);
                Assert.Equal(texts, new[] { "HR10", "HR20", "HR30", "HR40" }.Select(t => reg[t].StringValue));
                // 305419896 is 0x12345678; CDAB places the low word 0x5678 first, as the word
                // check below shows.
                Assert.Equal(305419896, reg["HR50"].Int32);
                Assert.Equal(258, reg["HR54"].Short);
                // CDAB is stored word-swapped in the device, the area's own ABCD is not
                Assert.Equal(new int?[] { 0x5678, 0x1234, 0x1234, 0x5678 }, new[] { "HR50", "HR51", "HR52", "HR53" }.Select(t => (int?)plc.ReadReg(t)));
            }
        }
    }
}
