using System;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Native copies of strings for window messages.
    /// </summary>
    public static class Memory
    {
        /// <summary>
        /// A zero-terminated UTF-16 copy of s; free it with FreeHLocal.
        /// </summary>
        public static IntPtr StringToHLocalUni(string s)
        {
            char[] chars = (s + "\0").ToCharArray();
            IntPtr p = Marshal.AllocHGlobal(chars.Length * 2);
            Marshal.Copy(chars, 0, p, chars.Length);
            return p;
        }

        public static void FreeHLocal(IntPtr p)
        {
            Marshal.FreeHGlobal(p);
        }
    }
}
