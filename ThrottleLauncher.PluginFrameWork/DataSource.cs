/*
 * Abstract base for plugins that relay messages: SendMessage passes its argument dictionary
 * straight to MessageReceived subscribers, and Dispose only raises Disposed for listeners. A Store
 * is injected through SetStore and read back through the Store property. NotifyDialogClosed posts
 * a custom message to a window found by class and title.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ThrottleLauncher.PluginFrameWork
{
    public abstract class DataSource : ActionPlugin, IDisposable
    {
        private Store mystore;
        /// <summary>
        /// Backing delegate for MessageReceived, kept so SendMessage can invoke it; it is null
        /// while nothing is subscribed.
        /// </summary>
        private RowPlugin.ThrottleMessage OnMessageReceived;
        private EventHandler OnDisposed;

        public abstract void Init(Dictionary<string, string> arguments);

        private enum WM : uint
        {
            USER = 0x0400,
            TL_ACTIVATE = 0x08B1
        }

        [DllImport("coredll.dll")]
        public static extern IntPtr FindWindow(string className, string WindowsName);

        [DllImport("coredll.dll")]
        public static extern int PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public Store Store
        {
            // Null until SetStore has been called.
            get { return mystore; }
        }

        public DataSource()
        {
        }

        public void SetStore(Store store)
        {
            mystore = store;
        }

        public event RowPlugin.ThrottleMessage MessageReceived
        {
            add { OnMessageReceived += value; }
            remove { OnMessageReceived -= value; }
        }


        public event EventHandler Disposed
        {
            add { OnDisposed += value; }
            remove { OnDisposed -= value; }
        }

        public void SendMessage(Dictionary<string, string> arguments)
        {
            // With no subscribers, SendMessage does nothing.
            if (OnMessageReceived != null)
                OnMessageReceived(arguments);
        }

        public void Dispose()
        {
            // Releases nothing itself, so each call raises Disposed again.
            if (OnDisposed != null)
                OnDisposed(this, new EventArgs());
        }

        public void NotifyDialogClosed()
        {
            IntPtr windowHandle = FindWindow("#NETCF_AGL_MSG_", "ThrottleTodayPluginWorker");
            // FindWindow returns IntPtr.Zero when no matching window exists, so nothing is posted
            // then.
            if (windowHandle != IntPtr.Zero)
            {
                PostMessage(windowHandle, (uint)WM.TL_ACTIVATE, IntPtr.Zero, IntPtr.Zero);
            }
        }
    }
}
