/*
 * Holds one interpolated tool position plus the G-code line number and code that produced it.
 */
namespace SCADA.CommonCtrl.SCADAUI.CNC
{
    // 轨迹点类
    public class TrajectoryPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public int CommandLine { get; set; } // 对应G代码行号
        public string GCode { get; set; } // 对应G代码指令
    }
}
