/*
 * Plain data record pairing a help header and content with a ControlStyle.
 */
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfHelper
{
    public class HelperItem
    {
        public string Header { get; set; }
        public string HelpContent { get; set; }
        public ControlStyle HelpStyle { get; set; }
    }
}
