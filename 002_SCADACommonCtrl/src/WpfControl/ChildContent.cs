/*
 * Holds three caller-assigned callbacks for OK, OK-close and cancel actions; nothing here invokes
 * them.
 */
using SCADA.CommonLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.WpfControl
{
    public sealed class ChildContent
    {
        public Action OnOkClose { get; set; }
        public Action OnOkClick { get; set; }
        public Action OnCancleClick { get; set; }


        /// <summary>
        /// Always reports success; it neither closes anything nor calls any of the callbacks.
        /// </summary>
        public bool Close()
        {
            return true;
        }
    }




}
