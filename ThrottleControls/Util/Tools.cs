/*
 * Text measurement on Windows CE through native calls into coredll. A screen device context is
 * taken and the font's handle is selected into it. DrawText in calculate-only mode then returns
 * the wrapped text's extent without drawing. The previous object is restored before the font
 * handle is deleted, and the device context is released last.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ThrottleControls.Util {
    class Tools {
        [DllImport("coredll.dll", EntryPoint = "SelectObject", SetLastError = true)]
        private static extern IntPtr SelectObjectCE(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("coredll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("coredll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("coredll.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);
        


        /// <summary>
        /// The given size supplies the wrap width for word breaking. DrawText in calculate mode
        /// adjusts the rectangle to fit the text.
        /// </summary>
        public static Size MeasureString(string text, Font font, Size rect) {
            IntPtr hdc = GetDC(IntPtr.Zero);
            IntPtr hFont = font.ToHfont();
            // The returned previous object is kept so it can be selected back before the font
            // handle is freed.
            IntPtr tmp = SelectObjectCE(hdc, hFont);

            // Edit-control mode is off here, so no extra height is added.
            Size sz2 = CFMeasureString.MeasureString(hdc, text, new Rectangle(0, 0, rect.Width, rect.Height), false);
            SelectObjectCE(hdc, tmp);
            DeleteObject(hFont);

            ReleaseDC(IntPtr.Zero, hdc);
            return sz2;
        }

        class CFMeasureString {
            [DllImport("coredll.dll", EntryPoint = "DrawText")]
            private static extern int DrawText(IntPtr hdc, string lpStr, int nCount, ref Rect lpRect, int wFormat);

            /// <summary>
            /// The fields follow the Win32 RECT order (left, top, right, bottom) so the struct can
            /// be passed by reference to DrawText.
            /// </summary>
            private struct Rect {
                public int Left, Top, Right, Bottom;
                public Rect(Rectangle r) {
                    this.Left = r.Left;
                    this.Top = r.Top;
                    this.Bottom = r.Bottom;
                    this.Right = r.Right;
                }
            }
            /// <summary>
            /// These are the DrawText format flags for calculating the rectangle, breaking at words
            /// and edit-control style measuring.
            /// </summary>
            private const int DT_CALCRECT = 0x400;
            private const int DT_WORDBREAK = 0x10;
            private const int DT_EDITCONTROL = 0x2000;

            public static Size MeasureString(IntPtr hdc, string text, Rectangle rect, bool textboxControl) {
                Rect r = new Rect(rect);
                int flags = DT_CALCRECT | DT_WORDBREAK;
                if (textboxControl)
                    flags |= DT_EDITCONTROL;
                DrawText(hdc, text, text.Length, ref r, flags);
                // In edit-control mode, 2 * 3 = 6 pixels are added to the height. Example: a
                // measured rectangle from (0,0) to (100,16) gives 100x16, or 100x22 in that mode.
                return new Size(r.Right - r.Left, r.Bottom - r.Top + (textboxControl ? 2 * 3 : 0));
            }
        }

    }
}
