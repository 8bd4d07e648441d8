/*
 * Lists the sizes a window can open at: maximized, normal, or one of eight fixed resolutions from
 * 1024x768 up to 7680x4320. Each EnumDisplay text carries the resolution for display. Values
 * follow declaration order, so MaxSize is 0 and K_8 is 9.
 */
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.Wpf
{
    /// <summary>
    /// Members are not ordered by size: FHD comes before the smaller WXGA+ through XGA entries, so
    /// comparing values does not rank resolutions.
    /// </summary>
    public enum WindowSize
    {
        /// <summary>
        /// 最大化窗口
        /// </summary>
        [EnumDisplay("Maximize")]
        MaxSize,

        /// <summary>
        /// 常规窗口
        /// </summary>
        [EnumDisplay("Normal")]
        Normal,

        /// <summary>
        /// 1920x1080
        /// </summary>
        [EnumDisplay("FHD(1920x1080)")]
        FHD,

        /// <summary>
        /// 1440x900
        /// </summary>
        [EnumDisplay("WXGA+(1440x900)")]
        WXGAPlus,

        /// <summary>
        /// 1366×768
        /// </summary>
        [EnumDisplay("WXGA(1366x768)")]
        WXGA,

        /// <summary>
        /// 1280x1024
        /// </summary>
        [EnumDisplay("SXGA(1280x1024)")]
        SXGA,

        /// <summary>
        /// 1024x768
        /// </summary>
        [EnumDisplay("XGA(1024x768)")]
        XGA,

        /// <summary>
        /// 2560×1440
        /// </summary>
        [EnumDisplay("2K(2560x1440)")]
        K_2,

        /// <summary>
        /// 3840×2160
        /// </summary>
        [EnumDisplay("4K(3840x2160)")]
        K_4,

        /// <summary>
        /// 7680×4320
        /// </summary>
        [EnumDisplay("8K(7680x4320)")]
        K_8,
    }
}
