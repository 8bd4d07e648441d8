/*
 * Displays each bound value in a SmartTextBlock. While a cell is being edited, it shows an
 * ordinary TextBox bound through the same column Binding instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SCADA.CommonCtrl.WpfControl
{
    public class DataGridRollingColumn : DataGridBoundColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            TextBox tb = new TextBox();
            tb.SetBinding(TextBox.TextProperty, Binding);
            return tb;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            SmartTextBlock tb = new SmartTextBlock();
            tb.SetBinding(SmartTextBlock.TextProperty, Binding);
            return tb;
        }
    }
}
