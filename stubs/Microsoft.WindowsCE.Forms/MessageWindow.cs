// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow of the Windows Mobile SDK: a hidden window
// that receives messages in WndProc. Here a window is a handle number of this process; nothing on
// this machine sends it messages yet.
using System;
using System.Threading;

namespace Microsoft.WindowsCE.Forms
{
    public class MessageWindow : IDisposable
    {
        private static int lastHandle = 0x10000;
        private IntPtr hwnd;

        public MessageWindow()
        {
            hwnd = new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            hwnd = IntPtr.Zero;
        }
    }
}
