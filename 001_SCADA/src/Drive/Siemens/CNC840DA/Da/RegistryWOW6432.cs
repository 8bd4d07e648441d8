/*
 * Reads a registry value from the 64-bit or the 32-bit registry view, whatever the bitness of the
 * process. The hive is one of the RegHive handle values.
 */
using System;
using Microsoft.Win32;

namespace SCADA.Drive.Siemens.CNC840DA.Da
{
    public static class RegistryWOW6432
    {
        public static string GetRegKey64(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey(inHive, inKeyName, RegistryView.Registry64, inPropertyName);
        }

        public static string GetRegKey32(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey(inHive, inKeyName, RegistryView.Registry32, inPropertyName);
        }

        /// <summary>
        /// 键或值不存在时返回 ""
        /// </summary>
        private static string GetRegKey(UIntPtr inHive, string inKeyName, RegistryView view, string inPropertyName)
        {
            using (RegistryKey hive = RegistryKey.OpenBaseKey((RegistryHive)(int)inHive.ToUInt32(), view))
            using (RegistryKey key = hive.OpenSubKey(inKeyName))
            {
                return key?.GetValue(inPropertyName)?.ToString() ?? "";
            }
        }
    }
}
