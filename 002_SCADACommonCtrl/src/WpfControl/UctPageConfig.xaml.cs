/*
 * Code-behind for a pager whose data context is a SmartGridPageConfig. Four commands move
 * CurrentPage to the first, previous, next or last page. Their can-execute checks compare
 * CurrentPage with 1 and TotalPage. The config object is captured when the data context changes.
 * Text edits in the pager raise PageConfigChanged with that same config object, so subscribers
 * read the updated page state from it.
 */
using SCADA.CommonCtrl.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// UctPageConfig.xaml 的交互逻辑
    /// </summary>
    public partial class UctPageConfig
    {
        /// <summary>
        /// Null until a SmartGridPageConfig arrives as the data context. The commands read and
        /// write through this reference.
        /// </summary>
        SCADA.CommonLib.CommonModel.SmartGridPageConfig _pageConfig;

        /// <summary>
        /// Raised from the text-changed handler, not from the page commands.
        /// </summary>
        public EventHandler<PageConfigChangeEventArgs> PageConfigChanged;

        public UctPageConfig()
        {
            // The commands are created before InitializeComponent, so XAML bindings to these
            // non-notifying properties find them already set.
            FirstPage = new DelegateCommand(
                    o => 
                    {
                        _pageConfig.CurrentPage = 1;
                    },
                         o => { return _pageConfig?.CurrentPage > 1; }
                        );

            PerPage = new DelegateCommand(
                     o =>
                     {
                         // Steps down one page. The can-execute check keeps CurrentPage from going
                         // below 1.
                         _pageConfig.CurrentPage--;
                     },
                     o => { return _pageConfig?.CurrentPage > 1; }
                    );

            NextPage = new DelegateCommand(
                    o =>
                    {
                        _pageConfig.CurrentPage++;
                    },
                    o => { return _pageConfig?.CurrentPage < _pageConfig?.TotalPage; }
                   );
            LastPage = new DelegateCommand(
                    o =>
                    {
                        _pageConfig.CurrentPage = _pageConfig.TotalPage;
                    },
                     o => { return _pageConfig?.CurrentPage < _pageConfig?.TotalPage; }
                    );

            InitializeComponent();

            this.DataContextChanged += UctPageConfig_DataContextChanged;
        }

        private void UctPageConfig_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context of another type leaves the previously captured config in place.
            var oData = this.DataContext as SCADA.CommonLib.CommonModel.SmartGridPageConfig;
            if (oData != null)
            {
                this._pageConfig = oData;
            }
        }



        #region 属性部分

        
        //首页
        public ICommand FirstPage
        {
            get;
            set;
        }

        //上一页
        public ICommand PerPage
        {
            get;
            set;
        }

        //下一页
        public ICommand NextPage
        {
            get;
            set;
        }

        //尾页
        public ICommand LastPage
        {
            get;
            set;
        }

        #region SmartTextBox_TextChanged
        private void SmartTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Passes the captured config, which may be null if no SmartGridPageConfig was ever set
            // as the data context.
            this.PageConfigChanged?.Invoke(this, new PageConfigChangeEventArgs(_pageConfig));
        }
        #endregion

        #endregion
    }

    public class PageConfigChangeEventArgs : System.EventArgs
    {
        public PageConfigChangeEventArgs(SCADA.CommonLib.CommonModel.SmartGridPageConfig pageConfig)
        {
            this.PageConfig = pageConfig;
        }
        public SCADA.CommonLib.CommonModel.SmartGridPageConfig PageConfig { get; set; }
    }
}
