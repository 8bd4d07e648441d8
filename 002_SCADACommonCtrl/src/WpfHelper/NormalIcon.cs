/*
 * Builds WPF elements that show a MahApps icon-pack glyph from either a configured name or a
 * NormalIconType value. A name is upper-cased and looked up in MatchDic to get a canonical label.
 * BulidIcon maps these labels to Material kinds through a fixed switch; otherwise it parses the
 * name as an icon-pack enum, either prefixed like Material.Play or bare. GetIcon puts the glyph in
 * a non-focusable ContentControl. The NormalIconType paths and the string-with-style overload wrap
 * that control in a Viewbox, while the plain string conversion leaves it unwrapped.
 */
using MahApps.Metro.IconPacks;
using SCADA.CommonLib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SCADA.CommonCtrl.WpfHelper
{

    /// <summary>
    /// Holds one built icon element and the style used to build it; instances are created only by
    /// the static CreateIcon overloads and the implicit conversions, each of which assigns
    /// ControlStyle before calling GetIcon.
    /// </summary>
    public class NormalIcon
    {

        /// <summary>
        /// Maps aliases to the canonical labels used by the switch in BulidIcon. Lookups upper-case
        /// the input and the dictionary compares keys exactly, so English keys must be stored
        /// upper-case: "Print" becomes "PRINT", maps to 打印 and gives the Printer glyph.
        /// Upper-casing leaves Chinese keys unchanged. A name missing here passes on unchanged, so
        /// labels such as 保存 still reach their switch case directly.
        /// </summary>
        private static readonly Dictionary<string, string> MatchDic = new Dictionary<string, string>()
        {
                {"启动","启动"},
                 {"START","启动"},
                 {"停止","停止"},
                  {"STOP","停止"},
                   {"暂停","暂停"},
                   {"PAUSE","暂停"},
                  {"重启","重启"},
                   {"RESTART","重启"},
                   {"添加","添加"},
                   {"ADD","添加"},
                    {"打开","打开"},
                   {"OPEN","打开"},
                   {"MENU","菜单"},
                   {"菜单","菜单"},
                   {"BUG","故障"},
                    {"故障","故障"},
                     {"INFO","信息"},
                    {"信息","信息"},
                    {"用户","用户"},
                    {"USER","用户"},
                    {"电脑","电脑"},
                    {"COMPUTER","电脑"},
                     {"注释","注释"},
                     {"COMMENT","注释"},
                     {"不良","不良"},
                     {"NG","不良"},
                     {"表格","表格"},
                     {"TABLE","表格"},
                    {"设备","设备"},
                     {"DEVICE","设备"},
                     {"CHART","折线图"},
                     {"图表","折线图"},
                     {"折线图","折线图"},
                     {"CHARTLINE","折线图"},
                       {"CHARTBAR","柱状图"},
                       {"柱状图","柱状图"},
                       {"数据库","数据库"},
                     {"DATABASE","数据库"},
                      {"厚","厚度"},
                      {"厚度","厚度"},
                      {"HEIGH","厚度"},
                      {"HEIGHT","厚度"},
                      {"宽","宽度"},
                      {"宽度","宽度"},
                      {"WIDTH","宽度"},
                      {"WATERPUMP","水龙头"},
                      {"水泵","水龙头"},
                      {"KEY","钥匙"},
                      {"PASSWORD","钥匙"},
                      {"密码","钥匙"},
                      {"DATE","日期"},
                      {"日期","日期"},
                      {"日历","日期"},
                      {"DATETIME","日期时间"},
                      {"PRINTER","打印"},
                      {"PRINT","打印"},
                      {"打印","打印"},
                      {"打印机","打印"},
                      {"主页","主页"},
                      {"家","主页"},
                      {"房子","主页"},
                      {"HOME","主页"},
                        { "屏幕","屏幕"},
                        { "SCREEN","屏幕" },
                         {"看板","看板" },
                          {"DASHBOARD","看板"},
                          { "工具" , "工具"},
                          {"TOOLS" , "工具"},
                          {"TIME" , "时钟"},
                           {"TIMER" , "时钟"},
                         { "时间",  "时钟"},
                         {"ALARM",  "时钟" },
                        { "报警" ,"时钟"},
                         {"BARCODE","条码"},
                          {"条码" ,"条码"},
                           {"QR","二维码"},
                        { "二维码","二维码"}

                };


        /// <summary>
        /// Read by SetStyle while GetIcon runs, so it must be assigned before the icon is built;
        /// BulidIcon may also reassign it.
        /// </summary>
        public ControlStyle ControlStyle { get; set; }

        /// <summary>
        /// The built element: a Viewbox around the ContentControl for NormalIconType and for
        /// CreateIcon with a ControlStyle, but the bare ContentControl for the string conversion.
        /// </summary>
        public FrameworkElement Icon { get; internal set; }


        /// <summary>
        /// 动态生成Icon
        /// </summary>
        /// <param name="iconType">配置: 类型@Kind or 功能名</param>
        /// <param name="forground">配置则前景色为指定颜色</param>
        /// <returns></returns>
        public static FrameworkElement CreateIcon(string iconType, Brush forground = null)
        {
            // Returns before the conversion because BulidIcon calls ToUpper on the name, which
            // would throw for null.
            if (string.IsNullOrEmpty(iconType))
                return null;
            FrameworkElement icon = ((NormalIcon)iconType).Icon;
            // The string conversion does not wrap in a Viewbox, so any non-null result is the
            // ContentControl itself and takes the brush; Foreground is inherited, so the glyph
            // inside picks it up unless it sets its own.
            if (icon is Control control && forground != null)
                control.Foreground = forground;
            return icon;
        }


        /// <summary>
        /// 动态生成Icon
        /// </summary>
        /// <param name="iconType">配置: 类型@Kind or 功能名</param>
        /// <param name="controlStyle">配置样式</param>
        /// <returns></returns>
        public static FrameworkElement CreateIcon(string iconType, ControlStyle controlStyle)
        {
            if (string.IsNullOrEmpty(iconType))
                return null;
            NormalIcon ico = new NormalIcon
            {
                ControlStyle = controlStyle,
            };
            // Unlike the string-with-brush overload, this one wraps the result in a Viewbox, so
            // the returned element scales to the space it is given and is not itself a Control.
            ico.Icon = new Viewbox() { Child = ico.GetIcon(iconType) };
            return ico.Icon;
        }

        /// <summary>
        /// 动态生成Icon
        /// </summary>
        /// <param name="iconType">配置: 类型@Kind or 功能名</param>
        /// <param name="forground">配置则前景色为指定颜色</param>
        /// <returns></returns>
        public static FrameworkElement CreateIcon(NormalIconType iconType, Brush forground = null)
        {
            // This conversion wraps the icon in a Viewbox, which is not a Control, so the brush
            // is applied to the Viewbox's child.
            FrameworkElement icon = ((NormalIcon)iconType).Icon;
            if (((icon as Viewbox)?.Child ?? icon) is Control control && forground != null)
                control.Foreground = forground;
            return icon;
        }

        /// <summary>
        /// 动态生成Icon
        /// </summary>
        /// <param name="iconType">配置: 类型@Kind or 功能名</param>
        /// <param name="controlStyle">配置样式</param>
        /// <returns></returns>
        public static FrameworkElement CreateIcon(NormalIconType iconType, ControlStyle controlStyle)
        {
            // No empty check is needed here because the name comes from the enum value's ToString.
            NormalIcon ico = new NormalIcon
            {
                ControlStyle = controlStyle,
            };
            ico.Icon = new Viewbox() { Child = ico.GetIcon(iconType) };
            return ico.Icon;
        }


        /// <summary>
        /// Builds the glyph for the configured text and wraps it; the NormalIconType overload below
        /// does the same using the member name.
        /// </summary>
        private FrameworkElement GetIcon(string name)
        {

            // A ContentControl is focusable by default, so focus is switched off to keep keyboard
            // navigation from stopping on the icon. If BulidIcon returns null, the control comes
            // back empty rather than failing.
            ContentControl content = new ContentControl() { Content = BulidIcon(name), Focusable = false };
            SetStyle(content);
            return content;
        }

        private FrameworkElement GetIcon(NormalIconType iconType)
        {
            // The enum member name goes through the same lookup as a configured string, so a
            // member named like an alias or a pack kind resolves exactly as that text would.
            ContentControl content = new ContentControl() { Content = BulidIcon(iconType.ToString()), Focusable = false };
            SetStyle(content);
            return content;
        }


        private void SetStyle(ContentControl content)
        {
            switch (ControlStyle)
            {
                case ControlStyle.Default:
                    break;
                case ControlStyle.Primary:
                    break;
                case ControlStyle.Accent:
                    break;
                case ControlStyle.Info:
                    break;
                case ControlStyle.Warning:
                    break;
                case ControlStyle.Error:
                    break;
            }
        }


        /// <summary>
        /// Used by CreateIcon(NormalIconType, Brush); the Viewbox added here is why that overload
        /// looks inside the Viewbox for the Control to colour.
        /// </summary>
        public static implicit operator NormalIcon(NormalIconType iconType)
        {
            NormalIcon ico = new NormalIcon
            {
                ControlStyle = ControlStyle.Default
            };
            ico.Icon = new Viewbox() { Child = ico.GetIcon(iconType) };
            return ico;
        }


        /// <summary>
        /// Used by CreateIcon(string, Brush), and the element is left unwrapped. A null description
        /// throws inside BulidIcon, so callers check for empty first.
        /// </summary>
        public static implicit operator NormalIcon(string desc)
        {
            NormalIcon ico = new NormalIcon
            {
                ControlStyle = ControlStyle.Default
            };
            ico.Icon = ico.GetIcon(desc);
            return ico;
        }


        /// <summary>
        /// Resolves a name in three stages and returns the first hit: alias lookup, then the fixed
        /// label switch, then enum parsing against the icon packs. It returns null when nothing
        /// matches; an empty string, for example, passes every stage without a result.
        /// </summary>
        private object BulidIcon(string name)
        {
            var star = name;

            // For example, "start" upper-cases to "START", maps to 启动 and yields the Play glyph.
            // The upper-cased form is used only for the lookup, so an unmatched name keeps its
            // original casing for the enum parse below.
            if (MatchDic.ContainsKey(name.ToUpper()))
            {
                star = MatchDic[name.ToUpper()];
            }

            switch (star)
            {
                // The labels are MatchDic's canonical values plus extra Chinese labels that have
                // no English alias and match only when given exactly.
                case "启动":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Play };
                case "停止":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Stop };
                case "暂停":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Pause };
                case "重启":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Restart };
                case "添加":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Plus };
                case "打开":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.FolderOpen };
                case "菜单":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Menu };
                case "故障":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Bug };
                case "信息":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Information };
                case "用户":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Account };
                case "电脑":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.DesktopClassic };
                case "注释":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.CommentAlert };
                case "不良":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.AlertCircleOutline };
                case "表格":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Table };
                case "设备":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Devices };
                case "图表":
                case "折线图":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ChartLine };
                case "柱状图":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ChartBar };
                case "数据库":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Database };
                case "厚度":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ArrowExpandVertical };
                case "宽度":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ArrowExpandHorizontal };
                case "水龙头":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.WaterPump };
                case "钥匙":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Key };
                // DATE, 日期 and 日历 all land here, while DATETIME has its own label just below.
                case "日期":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.CalendarToday };
                case "日期时间":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.CalendarBlank };
                case "打印":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Printer };
                case "主页":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Home };
                case "屏幕":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Television };
                case "看板":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.MonitorDashboard };
                case "工具":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.HammerWrench };
                case "时钟":
                    // TIME, TIMER, 时间, ALARM and 报警 all map to 时钟 in MatchDic, so each ends here
                    // with the Alarm glyph.
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Alarm };
                case "条码":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Barcode };
                case "二维码":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.QrcodeScan };
                case "插入":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.PlaylistPlus };
                case "删除":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.PlaylistRemove };
                case "查询":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Magnify };
                case "上传":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Upload };
                case "上移":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ArrowUp };
                case "下载":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Download };
                case "下移":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ArrowDown };
                case "左移":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ArrowLeft };
                case "右移":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ArrowRight };
                case "导入":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.FileImport };
                case "导出":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.FileExport };
                case "保存":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ContentSave };
                case "取消":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Close };
                case "确定":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Check };
                case "预览":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Eye };
                case "地球":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Web };
                case "手机":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Cellphone };
                case "登录":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Login };
                case "登出":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Logout };
                case "采购":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Cart };
                case "广播":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Bugle };
                case "编辑":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Pencil };
                case "文件":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.File };
                case "文件夹":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Folder };
                case "收款":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.CashRegister };
                case "撤销":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Undo };
                case "复制":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ContentCopy };
                case "粘贴":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.ContentPaste };
                case "网口":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Ethernet };
                case "串口":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.SerialPort };
                case "组织":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Sitemap };
                case "回收":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.TrashCan };
                case "清理":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.NotificationClearAll };
                case "重置":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Reload };
                case "设置":
                    return new PackIconMaterial() { Kind = PackIconMaterialKind.Cog };
            }

            if (ControlStyle == default(ControlStyle))
                ControlStyle = ControlStyle.Default;

            // The dotted form is a pack name then a kind name: "material.Play" gives ksplit
            // MATERIAL and istr Play, and only the first two segments are read. The pack prefix is
            // case-insensitive but the kind name is parsed case-sensitively. If the prefix is
            // unknown or the kind fails to parse, the method returns null without trying the
            // bare-name forms.
            if (star.Contains("."))
            {
                string ksplit = star.Split('.')[0].ToUpper();

                string istr = star.Split('.')[1];

                if (ksplit == "MATERIAL" && Enum.TryParse(istr, false, out PackIconMaterialKind kind))
                    return new PackIconMaterial() { Kind = kind };

                if (ksplit == "REMIXICON" && Enum.TryParse(istr, false, out PackIconRemixIconKind kind2))
                    return new PackIconRemixIcon() { Kind = kind2 };

                if (ksplit == "CODICONS" && Enum.TryParse(istr, false, out PackIconCodiconsKind kind3))
                    return new PackIconCodicons() { Kind = kind3 };
            }
            else
            {
                // A bare name is tried against Material, then RemixIcon, then Codicons, and the
                // first pack that defines it wins, so a kind present in several packs comes from
                // the earlier pack. Enum.TryParse also accepts numeric strings, so digits parse as
                // a Material kind.
                if (Enum.TryParse(star, false, out PackIconMaterialKind kind))
                    return new PackIconMaterial() { Kind = kind };

                if (Enum.TryParse(star, false, out PackIconRemixIconKind kind2))
                    return new PackIconRemixIcon() { Kind = kind2 };

                if (Enum.TryParse(star, false, out PackIconCodiconsKind kind3))
                    return new PackIconCodicons() { Kind = kind3 };
            }

            return null;
        }
    }
}
