/*
 * Collects P/Invoke declarations for the device's system library, with small managed helpers
 * around them. Most members go straight to native calls. GetDC and ReleaseDC instead work as a
 * pair through a shared dictionary: GetDC hands out the HDC of an in-memory snapshot of a managed
 * control, and ReleaseDC disposes that snapshot's Graphics when the same HDC comes back.
 * SendMessage narrows its arguments to fit the 32-bit native signature.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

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
            // The buffer holds 255 characters. The result of SHGetSpecialFolderPath is not read,
            // so whatever the call leaves in the buffer is returned.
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
            // Both arguments are cast to int to match the native declaration, so only values
            // within the int range pass through intact.
            return SendMessageCE(hWnd, msg, (int)wParam, (int)lParam);
        }

        [DllImport("coredll.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public enum WindowsMessages : uint
        {
            CLOSE = 0x0010
        }

        /// <summary>
        /// This overload takes the named messages, and its int arguments need no narrowing.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, WindowsMessages msg, int wParam, int lParam)
        {
            return SendMessageCE(hWnd, (uint)msg, wParam, lParam);
        }

        [DllImport("coredll.dll")]
        public static extern bool DestroyWindow(IntPtr hWnd);

        /// <summary>
        /// Holds edges rather than a size, in the order the native call fills them. For example,
        /// Left 10 and Right 50 give Width 40.
        /// </summary>
        public struct RECT
        {
            public int Left, Top, Right, Bottom;

            public int Width { get { return Right - Left; } }
            public int Height { get { return Bottom - Top; } }

            public Rectangle ToRectangle()
            {
                // Converts the edges to an origin and a size, which is the form Rectangle expects.
                return new Rectangle(Left, Top, Width, Height);
            }
        }

        [DllImport("coredll.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// Values can be combined with |, and each one sets a separate bit.
        /// </summary>
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010,
            SWP_NOOWNERZORDER = 0x0200
        }

        [DllImport("coredll.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags flags);

        /// <summary>
        /// What a Today item is given to draw its background with.
        /// </summary>
        public struct TODAYDRAWWATERMARKINFO
        {
            public IntPtr hdc;
            public RECT rc;
            public IntPtr hwnd;
        }

        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020
        }

        /// <summary>
        /// Carries the same raster code as TernaryRasterOperations, and each enum has its own
        /// BitBlt overload.
        /// </summary>
        public enum TernaryOperationCode : uint
        {
            SRCCOPY = 0x00CC0020
        }

        [DllImport("coredll.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int x, int y, int w, int h, IntPtr hdcSrc, int sx, int sy, TernaryRasterOperations rop);

        /// <summary>
        /// Both overloads marshal the enum as the same uint, so callers may pass either type.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int x, int y, int w, int h, IntPtr hdcSrc, int sx, int sy, TernaryOperationCode rop);

        /// <summary>
        /// Maps each HDC from GetDC to the Graphics that owns it, so ReleaseDC can find and dispose
        /// it. It is read and written only under a lock.
        /// </summary>
        private static Dictionary<IntPtr, Graphics> windowDCs = new Dictionary<IntPtr, Graphics>();

        /// <summary>
        /// A device context holding what a window of this program shows, for copying from; it is
        /// given back with ReleaseDC.
        /// </summary>
        public static IntPtr GetDC(IntPtr hWnd)
        {
            // The returned handle is not the window's own DC. The control is rendered into a new
            // bitmap and that bitmap's HDC is returned, so drawing into it never reaches the
            // screen.
            Control c = Control.FromHandle(hWnd);
            // Each side is clamped to at least 1. A handle that belongs to no managed control gets
            // a blank 1x1 bitmap.
            Bitmap b = new Bitmap(Math.Max(1, c == null ? 1 : c.Width), Math.Max(1, c == null ? 1 : c.Height));
            if (c != null) c.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
            Graphics g = Graphics.FromImage(b);
            // The HDC is valid only until ReleaseHdc, so the Graphics is kept in the dictionary
            // instead of being disposed here.
            IntPtr hdc = g.GetHdc();
            lock (windowDCs) windowDCs[hdc] = g;
            return hdc;
        }

        /// <summary>
        /// hWnd is ignored because the HDC alone identifies the entry. Returns 0 for an HDC that
        /// GetDC never issued or that was already released, and 1 otherwise.
        /// </summary>
        public static int ReleaseDC(IntPtr hWnd, IntPtr hdc)
        {
            Graphics g;
            lock (windowDCs)
            {
                if (!windowDCs.TryGetValue(hdc, out g)) return 0;
                windowDCs.Remove(hdc);
            }
            // The entry leaves the dictionary inside the lock, so a second release of the same HDC
            // finds nothing and returns 0. Releasing and disposing happen outside the lock.
            g.ReleaseHdc(hdc);
            g.Dispose();
            return 1;
        }

        /// <summary>
        /// Four bytes in native field order, passed to AlphaBlend by value.
        /// </summary>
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
