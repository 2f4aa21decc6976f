// Stand-in for Microsoft.WindowsCE.Forms.Message of the Windows Mobile SDK: a window message.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        /// <summary>
        /// Plain fields here, where the SDK's Message has properties of these names.
        /// </summary>
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }
}
