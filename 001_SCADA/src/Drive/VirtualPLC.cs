/*
 * Stands in for a device without talking to one. Construction disposes any comm link and marks the
 * state Connected. Reads and command sends return null, and writes return false. The list overload
 * of BeginListen only hooks RegInfo_PropertyChanged onto every SystemReg value and starts no
 * polling; the string overload does nothing.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive
{
    /// <summary>
    /// 虚拟的PLC,用来占位
    /// </summary>
    [DisplayName("虚拟的PLC")]
    [Description("虚拟的PLC 用来占位")]

    public class VirtualPLC : BaseProtocol
    {
        public VirtualPLC(IComm comm, int address) : base(comm, address)
        {
            Init();
        }

        public VirtualPLC(IComm comm, string address) : base(comm, address)
        {
            Init();
        }

        public override void BeginListen(List<string> regNames, int pollRate = 500)
        {
            foreach (var item in SystemReg.Values)
            {
                item.PropertyChanged += RegInfo_PropertyChanged;
            }
        }

        public override void BeginListen(string regNames, int pollTime = 500)
        {

        }
        private void Init()
        {
            // The null-conditional call lets a null comm pass without error.
            Comm?.Dispose();
            this.ConnectState = ConnectStates.Connected;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            return null;
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return null;
        }
    }

}
