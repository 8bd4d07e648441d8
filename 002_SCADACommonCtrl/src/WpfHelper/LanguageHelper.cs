/*
 * Resolves user-interface text by key from WPF resource dictionaries. It looks first in a settable
 * current-language dictionary, then in a default dictionary loaded from this assembly's
 * Themes/Resources.xaml. Every named property is a thin getter that passes a key string to
 * GetStringByKey, and nothing is cached, so replacing CurrentLanguageDictionary changes what the
 * next read returns. Both dictionaries are shared static state, and no change notification is
 * raised when they are replaced.
 */
using System;
using System.Resources;
using System.Windows;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class LanguageHelper
    {
        /// <summary>
        /// 当前选择语言字典
        /// </summary>
        public static ResourceDictionary CurrentLanguageDictionary { get; set; }
        /// <summary>
        /// 默认语言字典 缺失项时调用 (this assembly's Themes/Resources.xaml unless set)
        /// </summary>
        public static ResourceDictionary DefaultLanguageDictionary { get; set; } = new ResourceDictionary { Source = new Uri("/SCADA.CommonCtrl;component/Themes/Resources.xaml", UriKind.Relative) };

        #region 获取相应自定义资源
        /// <summary>
        /// 外部调用  获取对应的字符串资源
        /// </summary>
        /// <param name="key">key值</param>
        /// <returns>key值对应的字符</returns>
        public static String GetStringByKey(string key)
        {
            // The dictionary indexer returns null for a missing key, so a non-null result means
            // the key exists here. Example: if current holds SysCfg_OK and default holds SysCfg_OK
            // and SysCfg_Tip, then SysCfg_OK comes from current while SysCfg_Tip falls through to
            // default.
            if (CurrentLanguageDictionary!=null && CurrentLanguageDictionary[key] != null)
            {
                // The cast yields null for a non-string entry; because the existence check already
                // passed, such an entry does not fall through to the default dictionary.
                return CurrentLanguageDictionary[key] as string;
            }
            else if (DefaultLanguageDictionary !=null && DefaultLanguageDictionary[key] != null)
            {
                // Reached only when there is no current dictionary or the key is missing from it;
                // a key found in neither dictionary returns null, so callers must tolerate null
                // text.
                return DefaultLanguageDictionary[key] as string;
            }
            else
                return null;
        }
        #endregion 获取相应自定义资源

        #region 系统配置
        /// <summary>
        /// The key is a string literal matching the property name, and the compiler does not link
        /// the two; renaming one without the other makes the lookup miss and return null.
        /// </summary>
        public static String SysCfg_OK
        {
            get { return GetStringByKey("SysCfg_OK"); }
        }
        public static String SysCfg_Cancle
        {
            get { return GetStringByKey("SysCfg_Cancle"); }
        }
        public static String SysCfg_Menu
        {
            get { return GetStringByKey("SysCfg_Menu"); }
        }
        public static String SysCfg_DataBaseLinkOk
        {
            get { return GetStringByKey("SysCfg_DataBaseLinkOk"); }
        }
        public static String SysCfg_DataBaseLinkNG
        {
            get { return GetStringByKey("SysCfg_DataBaseLinkNG"); }
        }
        public static String SysCfg_StartTime
        {
            get { return GetStringByKey("SysCfg_StartTime"); }
        }
        public static String SysCfg_RunTime
        {
            get { return GetStringByKey("SysCfg_RunTime"); }
        }
        /// <summary>
        /// Day, hour, minute and second are separate keys, so the unit words come from the
        /// dictionaries and not from any formatting done here.
        /// </summary>
        public static String SysCfg_Day
        {
            get { return GetStringByKey("SysCfg_Day"); }
        }
        public static String SysCfg_Hour
        {
            get { return GetStringByKey("SysCfg_Hour"); }
        }
        public static String SysCfg_Minute
        {
            get { return GetStringByKey("SysCfg_Minute"); }
        }
        public static String SysCfg_Second
        {
            get { return GetStringByKey("SysCfg_Second"); }
        }
        public static String SysCfg_Setup
        {
            get { return GetStringByKey("SysCfg_Setup"); }
        }
        public static String SysCfg_Restart
        {
            get { return GetStringByKey("SysCfg_Restart"); }
        }
        /// <summary>
        /// Dark and light captions are separate keys; which one is shown is decided by the caller,
        /// not by this class.
        /// </summary>
        public static String SysCfg_DarkModel
        {
            get { return GetStringByKey("SysCfg_DarkModel"); }
        }
        public static String SysCfg_LightModel
        {
            get { return GetStringByKey("SysCfg_LightModel"); }
        }
        public static String SysCfg_Login
        {
            get { return GetStringByKey("SysCfg_Login"); }
        }
        public static String SysCfg_Hello
        {
            get { return GetStringByKey("SysCfg_Hello"); }
        }
        public static String SysCfg_ModifyPassword
        {
            get { return GetStringByKey("SysCfg_ModifyPassword"); }
        }
        public static String SysCfg_SwitchUser
        {
            get { return GetStringByKey("SysCfg_SwitchUser"); }
        }
        public static String SysCfg_MinSize
        {
            get { return GetStringByKey("SysCfg_MinSize"); }
        }
        public static String SysCfg_ReSize
        {
            get { return GetStringByKey("SysCfg_ReSize"); }
        }
        public static String SysCfg_MaxSize
        {
            get { return GetStringByKey("SysCfg_MaxSize"); }
        }
        public static String SysCfg_Close
        {
            get { return GetStringByKey("SysCfg_Close"); }
        }
        public static String SysCfg_DataBaseRepairTip
        {
            get { return GetStringByKey("SysCfg_DataBaseRepairTip"); }
        }
        public static String SysCfg_Tip
        {
            get { return GetStringByKey("SysCfg_Tip"); }
        }
        public static String SysCfg_Wran
        {
            get { return GetStringByKey("SysCfg_Wran"); }
        }
        public static String SysCfg_RestartAndRunAsTip
        {
            get { return GetStringByKey("SysCfg_RestartAndRunAsTip"); }
        }
        public static String SysCfg_OpenRunPath
        {
            get { return GetStringByKey("SysCfg_OpenRunPath"); }
        }
        public static String SysCfg_WindowsLog
        {
            get { return GetStringByKey("SysCfg_WindowsLog"); }
        }
        public static String SysCfg_RestartRunAsAdmin
        {
            get { return GetStringByKey("SysCfg_RestartRunAsAdmin"); }
        }
        public static String SysCfg_RepairDataBase
        {
            get { return GetStringByKey("SysCfg_RepairDataBase"); }
        }
        public static String SysCfg_RpcCallRecord
        {
            get { return GetStringByKey("SysCfg_RpcCallRecord"); }
        }
        public static String SysCfg_RepairWebPort
        {
            get { return GetStringByKey("SysCfg_RepairWebPort"); }
        }
        public static String SysCfg_RequestAuthorize
        {
            get { return GetStringByKey("SysCfg_RequestAuthorize"); }
        }
        public static String SysCfg_Feedback
        {
            get { return GetStringByKey("SysCfg_Feedback"); }
        }
        public static String SysCfg_MainFileVersion
        {
            get { return GetStringByKey("SysCfg_MainFileVersion"); }
        }
        public static String SysCfg_UploadLogFile
        {
            get { return GetStringByKey("SysCfg_UploadLogFile"); }
        }
        public static String SysCfg_CheckAndUpdate
        {
            get { return GetStringByKey("SysCfg_CheckAndUpdate"); }
        }
        public static String SysCfg_ForceUpdate
        {
            get { return GetStringByKey("SysCfg_ForceUpdate"); }
        }
        public static String SysCfg_SystemConfig
        {
            get { return GetStringByKey("SysCfg_SystemConfig"); }
        }
        public static String SysCfg_ComputerTag
        {
            get { return GetStringByKey("SysCfg_ComputerTag"); }
        }
        public static String SysCfg_LogLevel
        {
            get { return GetStringByKey("SysCfg_LogLevel"); }
        }
        public static String SysCfg_CyclePlay
        {
            get { return GetStringByKey("SysCfg_CyclePlay"); }
        }
        public static String SysCfg_SignalModel
        {
            get { return GetStringByKey("SysCfg_SignalModel"); }
        }
        public static String SysCfg_AutoStart
        {
            get { return GetStringByKey("SysCfg_AutoStart"); }
        }
        public static String SysCfg_ShortCut
        {
            get { return GetStringByKey("SysCfg_ShortCut"); }
        }
        public static String SysCfg_ExitTip
        {
            get { return GetStringByKey("SysCfg_ExitTip"); }
        }
        public static String SysCfg_AutoUpdate
        {
            get { return GetStringByKey("SysCfg_AutoUpdate"); }
        }
        public static String SysCfg_DeviceConfig
        {
            get { return GetStringByKey("SysCfg_DeviceConfig"); }
        }
        public static String SysCfg_LocalData
        {
            get { return GetStringByKey("SysCfg_LocalData"); }
        }
        public static String SysCfg_Language
        {
            get { return GetStringByKey("SysCfg_Language"); }
        }
        public static String SysCfg_WindowSize
        {
            get { return GetStringByKey("SysCfg_WindowSize"); }
        }
        /// <summary>
        /// New captions follow the same pattern; a key added only to a language dictionary and not
        /// to the default Resources.xaml returns null whenever that language is not current.
        /// </summary>
        public static String SysCfg_ThemeOptions
        {
            get { return GetStringByKey("SysCfg_ThemeOptions"); }
        }
        public static String SysCfg_ThemeColor
        {
            get { return GetStringByKey("SysCfg_ThemeColor"); }
        }
        public static String SysCfg_ThemeName
        {
            get { return GetStringByKey("SysCfg_ThemeName"); }
        }

        #endregion

        #region
        /// <summary>
        /// General words outside the configuration group, resolved the same way through
        /// GetStringByKey.
        /// </summary>
        public static String Yes
        {
            get { return GetStringByKey("Yes"); }
        }
        public static String No
        {
            get { return GetStringByKey("No"); }
        }
        /// <summary>
        /// The key is the text "Null"; the property returns C# null only when that key is absent
        /// from both dictionaries.
        /// </summary>
        public static String Null
        {
            get { return GetStringByKey("Null"); }
        }

        #endregion
    }
}
