/*
 * Static shortcuts that pass a message, a style and a display time to the running Application's
 * ShowToast, provided that Application implements IApp; otherwise each call does nothing. Info and
 * Success both pass the Accent style.
 */
using SCADA.CommonLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class ToastHelper
    {

        private static IApp _app;

        /// <summary>
        /// The cast result is cached; while the cast yields null it is retried on every call, since
        /// ?? sees the null field again.
        /// </summary>
        private static IApp app => _app ?? (_app = Application.Current as IApp);

        public const int SHOW_LENGTH = 3500;
        public const int SHOW_SHORT = 2000;

        public static void Default(object message, int time = SHOW_SHORT)
        {
            app?.ShowToast(message, ControlStyle.Default, time);
        }

        public static void Info(object message, int time = SHOW_SHORT)
        {
            app?.ShowToast(message, ControlStyle.Accent, time);
        }

        public static void Primary(object message, int time = SHOW_SHORT)
        {
            app?.ShowToast(message, ControlStyle.Primary, time);
        }

        public static void Success(object message, int time = SHOW_SHORT)
        {
            app?.ShowToast(message, ControlStyle.Accent, time);
        }

        public static void Warning(object message, int time = SHOW_SHORT)
        {
            app?.ShowToast(message, ControlStyle.Warning, time);
        }
        public static void Error(object message, int time = SHOW_SHORT)
        {
            app?.ShowToast(message, ControlStyle.Error, time);
        }
    }
}
