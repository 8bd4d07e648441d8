/*
 * A plain data record for one window: its handles, class name, title, text, screen and in-window
 * position, size and child windows, forming a tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Automation;

namespace SCADA.CommonCtrl.WpfHelper
{
    public class WindowInfo
    {
        public IntPtr Hwnd { get; set; }
        public IntPtr ParantHwnd { get; set; }
        public string ClassName { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public Point ScreenLocation { get; set; }
        public Point LocationInWindow { get; set; }
        public Size Size { get; set; }

        /// <summary>
        /// Starts empty so children can be added without a null check.
        /// </summary>
        public List<WindowInfo> ChildWindows { get; set; } = new List<WindowInfo>();
    }
}
