using System.ComponentModel;

namespace SCADA.CommonCtrl.Dashboard
{
    /// <summary>
    /// 图例类型
    /// </summary>
    public enum DashboardLegendKind
    {
        /// <summary>
        /// 方形
        /// </summary>
        [Description("DashboardLegendSquareStyle")]
        Square,
        /// <summary>
        /// 圆形
        /// </summary>
        [Description("DashboardLegendCircleStyle")]
        Circle,
        /// <summary>
        /// 三角形
        /// </summary>
        [Description("DashboardLegendTriangleStyle")]
        Triangle,
        /// <summary>
        /// 直线
        /// </summary>
        [Description("DashboardLegendLineStyle")]
        Line,
        /// <summary>
        /// 点线
        /// </summary>
        [Description("DashboardLegendDottedLineStyle")]
        DottedLine,
        /// <summary>
        /// 自定义
        /// </summary>
        [Description("DashboardLegendCustomerStyle")]
        Customer
    }
}
