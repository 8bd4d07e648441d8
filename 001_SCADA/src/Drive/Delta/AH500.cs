/*
 * Defines drivers for Delta AH500 and AS-series CPUs over TCP, default port 502, built on DVPTcp.
 * Each adds the system relay, system register and alarm areas to the inherited register areas.
 * Each also sets DVPType to AH500, which chooses how DVP tag addresses are mapped.
 */
using System.Collections.Generic;

namespace SCADA.Drive.Delta
{
    /// <summary>
    /// 台达AH500 CPU 协议
    /// </summary>
    [SCADA.Attr.DefaultCommWay(typeof(SCADA.Comm.TcpComm), Port = 502)]
    [SCADA.Attr.Company("台达(Delta)")]
    [System.ComponentModel.DisplayName("台达AH500 CPU(TCP)")]
    [System.ComponentModel.Description("此协议 支持台达 AH5xx CPU通信,默认端口 502")]
    public class AH500 : DVPTcp
    {
        public AH500(SCADA.Comm.IComm comm, int address) : base(comm, address)
        {
            this.TargetDevice = "Delta AH500 PLC";
            this.DVPType = DVPTypes.AH500;
            // Each added area accepts addresses 0 to 255 in decimal; SM is bit-addressed.
            this.RegAreas.Add(new RegArea() { AreaName = DVPAddressType.SM.ToString(), RegSample = "SM0~10", AreaDescription = "系统继电器(SM)", AddressWidth = AddressWidth.AddressLayoutBit, AddressType = AddressType.DEC, RegDataType = RegDataType.Bit, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            // Word areas SR and E read 32-bit values in CDAB word order and 64-bit values as
            // EFGHABCD.
            this.RegAreas.Add(new RegArea() { AreaName = DVPAddressType.SR.ToString(), RegSample = "SR0~10", AreaDescription = "系统寄存器(SR)", AddressWidth = AddressWidth.AddressLayoutInt16, AddressType = AddressType.DEC, RegDataType = RegDataType.Word, FourByteSeq = FourByteSeq.CDAB, OCTByteSeq = OCTByteSeq.EFGHABCD, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
            this.RegAreas.Add(new RegArea() { AreaName = DVPAddressType.E.ToString(), RegSample = "E0~10", AreaDescription = "报警寄存器(E)", AddressWidth = AddressWidth.AddressLayoutInt16, AddressType = AddressType.DEC, RegDataType = RegDataType.Word, FourByteSeq = FourByteSeq.CDAB, OCTByteSeq = OCTByteSeq.EFGHABCD, RegRanges = new List<RegRange>() { new RegRange(0, 255) } });
        }

    }

    /// <summary>
    /// 台达AS200 CPU 协议
    /// </summary>
    [SCADA.Attr.DefaultCommWay(typeof(SCADA.Comm.TcpComm), Port = 502)]
    [SCADA.Attr.Company("台达(Delta)")]
    [System.ComponentModel.DisplayName("台达AS CPU(TCP)")]
    [System.ComponentModel.Description("此协议 支持台达 ASxxx CPU通信,默认端口 502")]
    public class AS200 : AH500
    {
        public AS200(SCADA.Comm.IComm comm, int address) : base(comm, address)
        {
            // DVPType stays AH500, so AS-series tags use the same address mapping and areas as
            // AH500.
            this.TargetDevice = "Delta AS200 PLC";
            this.DVPType = DVPTypes.AH500;
        }
    }
}
