/*
 * Exposes the raw Win32 predefined handle values of two registry roots for the registry lookups.
 */
using System;

namespace SCADA.Drive.Siemens.CNC840DA.Da
{
    /// <summary>
    /// Enum to hide UIntPtr format
    /// </summary>
    public static class RegHive
    {
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
    }
}
