using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Windows CE system calls.
    /// </summary>
    public static class PlatformAPIs
    {
        public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
        public const int CSIDL_PERSONAL = 5;
        public const int CSIDL_STARTMENU = 11;

        [DllImport("coredll.dll")]
        private static extern int SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, int fCreate);

        /// <summary>
        /// The path of one of the device's special folders, "" when it has none.
        /// </summary>
        public static string GetFolderPath(int csidl)
        {
            StringBuilder path = new StringBuilder(255);
            SHGetSpecialFolderPath(IntPtr.Zero, path, csidl, 0);
            return path.ToString();
        }

        [DllImport("coredll.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageCE(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// The device's message parameters are 32 bits wide.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, uint msg, long wParam, long lParam)
        {
            return SendMessageCE(hWnd, msg, (int)wParam, (int)lParam);
        }

        [DllImport("coredll.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("coredll.dll")]
        public static extern IntPtr GetDesktopWindow();
    }
}
