/*
 * Base for Modbus slave drivers. BeginListen prepares the registers the slave serves and indexes
 * them by area and then by address in ListenRegGroup, which derived request handlers read and
 * write.
 */
using SCADA.Comm;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Modbus
{
    public abstract class ModbusSlave : BaseModbus
    {
        /// <summary>
        /// Null until BeginListen runs. Several registers may share one address; the handlers use
        /// the first.
        /// </summary>
        protected Dictionary<RegArea, ILookup<int, RegInfo>> ListenRegGroup;

        protected ModbusSlave(IComm comm, int address) : base(comm, address) { }
        protected ModbusSlave(IComm comm, string address) : base(comm, address) { }

        public override void BeginListen(List<string> regNames, int pollRate = 500)
        {
            OnBeforeScan(regNames);

            foreach (var item in ListenReg)
                item.Value.Value = 0;
            ListenRegGroup = ListenReg.Values.ToLookup(t => t.RegArea, t => t).ToDictionary(t => t.Key, t => t.ToLookup(p => p.Address, p => p));
            foreach (var item in SystemReg.Values)
                item.PropertyChanged += RegInfo_PropertyChanged;
        }
    }
}
