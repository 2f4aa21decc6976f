using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros.plugins
{
    /// <summary>
    /// Answers, for a window hosting a Today item, the item's requests to its host: the colour of
    /// its text (TODAYM_GETCOLOR) and the drawing of its background (TODAYM_DRAWWATERMARK).
    /// </summary>
    public class TodayHost : NativeWindow
    {
        public delegate void DrawWatterMarkHandler(IntPtr hWnd, PlatformAPIs.TODAYDRAWWATERMARKINFO info);
        public delegate IntPtr GetColorHandler(IntPtr hWnd);

        private const int TODAYM_GETCOLOR = 0x0400 + 100;
        private const int TODAYM_DRAWWATERMARK = 0x0400 + 101;

        public DrawWatterMarkHandler DrawWatterMark;
        public GetColorHandler GetColor;

        public TodayHost(IntPtr hostHwnd)
        {
            AssignHandle(hostHwnd);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == TODAYM_GETCOLOR && GetColor != null)
            {
                m.Result = GetColor(m.HWnd);
                return;
            }
            if (m.Msg == TODAYM_DRAWWATERMARK && DrawWatterMark != null)
            {
                DrawWatterMark(m.HWnd, (PlatformAPIs.TODAYDRAWWATERMARKINFO)Marshal.PtrToStructure(m.LParam, typeof(PlatformAPIs.TODAYDRAWWATERMARKINFO)));
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
