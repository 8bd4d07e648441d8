/*
 * Extension methods that add a child to a Grid and set its Grid.Row and Grid.Column attached
 * properties, either from explicit coordinates or from a running index.
 */
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class GridHelper
    {
        public static void AddChild(this System.Windows.Controls.Grid grid, UIElement element, int index, Orientation orientation = Orientation.Horizontal)
        {
            int row, col;
            if (orientation == Orientation.Horizontal)
            {
                int colCount = grid.ColumnDefinitions.Count;
                // Placement is row-major: with 3 column definitions, index 7 gives row 2 and column 1.
                // Zero column definitions makes this divide by zero.
                row = (index - index % colCount) / colCount;
                col = index % colCount;
            }
            else
            {
                // Placement is column-major: with 3 row definitions, index 7 gives row 1 and column 2.
                int rowCount = grid.RowDefinitions.Count;
                row = index % rowCount;
                col = (index - index % rowCount) / rowCount;
            }
            Grid.SetColumn(element, col);
            Grid.SetRow(element, row);
            grid.Children.Add(element);
        }

        /// <summary>
        /// 根据行列添加子控件
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="element"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public static void AddChild(this System.Windows.Controls.Grid grid, UIElement element, int row, int col)
        {
            Grid.SetColumn(element, col);
            Grid.SetRow(element, row);
            grid.Children.Add(element);
        }

    }
}
