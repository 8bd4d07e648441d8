/*
 * Instrument base for SCPI devices; passes connection and address straight to BaseInstrument.
 */
using SCADA.Comm;

namespace SCADA.Instrument.SCPI
{
    /// <summary>
    /// 基于SCPI命令的设备
    /// </summary>
    public class SCPIInstrument : BaseInstrument
    {
        public SCPIInstrument(IComm comm, int addr) : base(comm, addr)
        {
        }
    }
}
