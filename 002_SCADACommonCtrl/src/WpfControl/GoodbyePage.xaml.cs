/*
 * Code-behind for an empty user control that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// GoodbyePage.xaml 的交互逻辑
    /// </summary>
    public partial class GoodbyePage : UserControl
    {
        public GoodbyePage()
        {
            InitializeComponent();
        }
    }
}
