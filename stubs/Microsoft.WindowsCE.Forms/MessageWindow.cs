// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow of the Windows Mobile SDK: a hidden window
// that receives messages in WndProc. Here a window is a handle number of this process, and
// MessageWindow.PostMessage and SendMessage are how messages reach it: a posted message is handled
// on the thread that made the window, when that thread has a message loop.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.WindowsCE.Forms
{
    public class MessageWindow : IDisposable
    {
        private static int lastHandle = 0x10000;
        private static Dictionary<IntPtr, MessageWindow> windows = new Dictionary<IntPtr, MessageWindow>();
        private IntPtr hwnd;
        private SynchronizationContext thread = SynchronizationContext.Current;

        public MessageWindow()
        {
            hwnd = new IntPtr(Interlocked.Increment(ref lastHandle));
            lock (windows) windows[hwnd] = this;
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        private static MessageWindow Find(IntPtr hwnd)
        {
            MessageWindow w;
            lock (windows) return windows.TryGetValue(hwnd, out w) ? w : null;
        }

        public static void SendMessage(ref Message m)
        {
            MessageWindow w = Find(m.HWnd);
            if (w != null) w.WndProc(ref m);
        }

        public static void PostMessage(ref Message m)
        {
            MessageWindow w = Find(m.HWnd);
            if (w == null) return;
            Message posted = m;
            if (w.thread == null)
                ThreadPool.QueueUserWorkItem(delegate { w.WndProc(ref posted); });
            else
                w.thread.Post(delegate { w.WndProc(ref posted); }, null);
        }

        public void Dispose()
        {
            lock (windows) windows.Remove(hwnd);
            hwnd = IntPtr.Zero;
        }
    }
}
