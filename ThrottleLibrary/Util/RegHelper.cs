using System;
using Microsoft.Win32;
using ThrottleLibrary.Componentes.AppDB;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Registry values addressed by one full path, "HKEY_...\Key\ValueName".
    /// </summary>
    public static class RegHelper
    {
        /// <summary>
        /// A missing value reads as "".
        /// </summary>
        public static object readKey(string key)
        {
            return AppDB.readKey(key);
        }

        /// <summary>
        /// An Int32 is stored as a DWORD, anything else as a string; a missing key is created.
        /// </summary>
        public static void setKey(string key, object value)
        {
            Registry.SetValue(key.Substring(0, key.LastIndexOf("\\")), key.Substring(key.LastIndexOf("\\") + 1), value);
        }
    }
}
