using System;
using System.Text;
using SCADA.Drive.Siemens;
using SCADA.Drive.Siemens.CNC840DA.Da;
using StandIns;
using Xunit;

namespace SCADA.Tests.Siemens
{
    public class Cnc840Tests
    {
        [Fact]
        public void Cnc840DslReadsNckVariablesOverSyntax0x82()
        {
            using (var dev = new S7CommDevice())
            using (var cnc = new CNC840Dsl(TestNet.Comm(dev.Port), 1))
            {
                // The NCK's own data: machine data 18040 (version) and the SMA position of axis 1.
                dev.Memory.Nck["0.1.18040.1.1A"] = Encoding.ASCII.GetBytes("840D sl V4.7\0\0");
                dev.Memory.Nck["2.1.2.1.74"] = BitConverter.GetBytes(12.5);
                Assert.Equal("840D sl V4.7", cnc.ReadNReg("机床版本")["机床版本"].StringValue);
                Assert.Equal(12.5, cnc.ReadNReg("机械坐标轴1")["机械坐标轴1"].Double);
                Assert.Empty(cnc.ReadNReg("剩余坐标轴2"));
            }
        }

        [Fact]
        public void Cnc840DaLicenceCheckRefusesWithoutProductIdAndKey()
        {
            // No Windows ProductId in the registry here (and no CNCnetPDM.ini key): refused.
            Assert.False(new License().Check());
        }
    }
}
