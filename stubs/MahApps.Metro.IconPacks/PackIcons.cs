// Stand-in for MahApps.Metro.IconPacks (PackIconMaterial, PackIconRemixIcon, PackIconCodicons and
// their Kind enums): controls that carry a Kind. The real packs draw the kind's vector path; here
// only the kinds 002_SCADACommonCtrl names exist and nothing is drawn.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    public abstract class PackIconControlBase : Control
    {
    }

    public abstract class PackIconBase<TKind> : PackIconControlBase
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register("Kind", typeof(TKind), typeof(PackIconBase<TKind>), new PropertyMetadata(default(TKind)));

        public TKind Kind
        {
            get { return (TKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }

    /// <summary>
    /// Numeric values follow this short list, so they differ from the real enum's; only the names
    /// carry over.
    /// </summary>
    public enum PackIconMaterialKind { None, Account, Alarm, AlertCircleOutline, ArrowDown, ArrowExpandHorizontal, ArrowExpandVertical, ArrowLeft, ArrowRight, ArrowUp, Barcode, Bug, Bugle, CalendarBlank, CalendarToday, Cart, CashRegister, Cellphone, ChartBar, ChartLine, Check, Close, Cog, CommentAlert, ContentCopy, ContentPaste, ContentSave, Database, DesktopClassic, Devices, Download, Ethernet, Eye, File, FileExport, FileImport, Folder, FolderOpen, HammerWrench, Home, Information, InformationOutline, Key, Login, Logout, Magnify, Menu, MonitorDashboard, NotificationClearAll, Pause, Pencil, Play, PlaylistPlus, PlaylistRemove, Plus, Printer, QrcodeScan, Reload, Restart, SerialPort, Sitemap, Stop, Table, Television, TrashCan, Undo, Upload, WaterPump, Web }

    public enum PackIconRemixIconKind { None }

    public enum PackIconCodiconsKind { None }

    public class PackIconMaterial : PackIconBase<PackIconMaterialKind> { }

    public class PackIconRemixIcon : PackIconBase<PackIconRemixIconKind> { }

    public class PackIconCodicons : PackIconBase<PackIconCodiconsKind> { }
}
