/*
 * Reads values under HKEY_LOCAL_MACHINE, locally or on a named machine, falling back to a caller's
 * default. Both typed readers share one lookup and only convert its result.
 */
using Microsoft.Win32;
using System;

namespace PriraTo
{
    public static class RegistryAccess
    {
        // Reads HKEY_LOCAL_MACHINE\sKey\sValueName on sMachine ("" = this machine), or oDefault
        // when the key or the value is missing.
        private static object GetRegistryValue(string sKey, string sValueName, object oDefault, string sMachine)
        {
            // The empty string selects the local hive; any other name opens that machine's hive
            // remotely.
            RegistryKey oBaseKey = sMachine == "" ? Registry.LocalMachine : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, sMachine);
            using (RegistryKey oKey = oBaseKey.OpenSubKey(sKey))
            {
                // OpenSubKey gives null for a missing key, so the null-conditional call and the
                // coalesce turn a missing key or value into oDefault.
                return oKey?.GetValue(sValueName) ?? oDefault;
            }
        }

        public static long GetRegistryLong(string sKey, string sValueName, long lDefault, string sMachine)
        {
            // A stored DWORD comes back as an int and is widened here.
            return Convert.ToInt64(GetRegistryValue(sKey, sValueName, lDefault, sMachine));
        }

        public static string GetRegistryString(string sKey, string sValueName, string sDefault, string sMachine)
        {
            return Convert.ToString(GetRegistryValue(sKey, sValueName, sDefault, sMachine));
        }
    }
}
