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
        public delegate void VoidDelegate();

        public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
        public const int CSIDL_PERSONAL = 5;
        public const int CSIDL_STARTMENU = 11;
        public const int CSIDL_PROGRAM_FILES = 38;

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

        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;

            public BLENDFUNCTION(byte op, byte flags, byte alpha, byte format)
            {
                BlendOp = op;
                BlendFlags = flags;
                SourceConstantAlpha = alpha;
                AlphaFormat = format;
            }
        }

        /// <summary>
        /// Draws the source area stretched over the destination area, weighted by the blend's
        /// constant alpha.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int x, int y, int w, int h, IntPtr hdcSrc, int sx, int sy, int sw, int sh, BLENDFUNCTION bf);

        [DllImport("coredll.dll")]
        public static extern IntPtr GetDesktopWindow();
    }
}
