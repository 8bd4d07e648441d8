/*
 * Base for virtual devices that, in OnBeforeScan, registers each variable-kind register for
 * listening.
 */
using Newtonsoft.Json;
using SCADA.Drive;
using System.Collections.Generic;

namespace SCADA
{
    /// <summary>
    /// 虚拟设备
    /// </summary>
    public abstract class VirtualDevice : BaseDevice
    {
        /// <summary>
        /// 设备扫描前
        /// </summary>
        public override bool OnBeforeScan(List<string> regNames)
        {
            //预先检查特殊类型的寄存器
            foreach (var itemReg in RegAnnotations)
            {
                // Only Vari registers get a RegInfo, created with 0 and keyed by register name.
                // The method then returns true.
                if (itemReg.Value.RegKind == RegKind.Vari)
                {
                    RegInfo listenReg = new RegInfo(this, itemReg.Key, 0);
                    AddVarToListenReg(itemReg.Key, listenReg);
                }
            }

            return true;
        }
    }
}
