using System.Collections.Generic;

namespace SCADA.Drive
{
    public class DriverInfo
    {
        /// <summary>
        ///厂商
        /// </summary>
        public string Corporation { get; set; }

        /// <summary>
        /// PLC名称
        /// </summary>
        public string Model { get; set; }

        public string DriverName { get; set; }

        /// <summary>
        /// 寄存器范围
        /// </summary>

        public List<RegArea> RegAreas { get; set; }
    }
}
