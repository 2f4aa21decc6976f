// Stand-in for the Pocket Outlook COM interop (pimstore's application object and its default
// folders) that 003's POOM code uses. It is built into ThrottleLibrary, beside the interop's IItem.
// The store is the device's PIM file (Windows\pim.xml under TL_DEVICE_ROOT); the window given to
// Logon is told of each item created, changed or deleted in it, as on the phone: wParam the
// item's id, lParam its folder's id. The file is looked at twice a second.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Interop.COM;

namespace PocketOutlook
{
    public enum OlDefaultFolders
    {
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderTasks = 13
    }

    public class ApplicationClass
    {
        private const int CREATED = 0x8100, DELETED = 0x8101, CHANGED = 0x8102;
        private static readonly string[] kinds = { "contact", "appointment", "task" };

        private List<IntPtr> windows = new List<IntPtr>();
        private Dictionary<string, string> items;
        private Timer timer;

        private static string FilePath
        {
            get { return Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("TL_DEVICE_ROOT") ?? "", "Windows"), "pim.xml"); }
        }

        public void Logon(int hwnd)
        {
            lock (windows)
            {
                windows.Add(new IntPtr(hwnd));
                if (timer == null)
                {
                    items = Read();
                    timer = new Timer(Check, null, 500, 500);
                }
            }
        }

        public void Logoff()
        {
            lock (windows)
            {
                windows.Clear();
                if (timer != null) timer.Dispose();
                timer = null;
            }
        }

        public object GetDefaultFolder(OlDefaultFolders folder)
        {
            return new Folder(FolderOid(folder == OlDefaultFolders.olFolderContacts ? "contact" : folder == OlDefaultFolders.olFolderCalendar ? "appointment" : "task"));
        }

        /// <summary>
        /// This stub always throws here, whereas the Pocket Outlook application returns the item
        /// with the given object id.
        /// </summary>
        public object GetItemFromOid(int oid)
        {
            throw new NotSupportedException("Items are read through Microsoft.WindowsMobile.PocketOutlook here.");
        }

        private static int FolderOid(string kind)
        {
            return Array.IndexOf(kinds, kind) + 1;
        }

        /// <summary>
        /// Each item of the file as kind:id, with its text.
        /// </summary>
        private static Dictionary<string, string> Read()
        {
            Dictionary<string, string> read = new Dictionary<string, string>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                foreach (XmlNode e in doc.DocumentElement.ChildNodes)
                    if (e is XmlElement && Array.IndexOf(kinds, e.Name) >= 0)
                        read[e.Name + ":" + ((XmlElement)e).GetAttribute("id")] = e.OuterXml;
            }
            catch (Exception)
            {
                return null;
            }
            return read;
        }

        private void Check(object state)
        {
            Dictionary<string, string> now = Read(), before = items;
            if (now == null || before == null) { items = now ?? before; return; }
            items = now;
            foreach (KeyValuePair<string, string> item in now)
                if (!before.ContainsKey(item.Key)) Tell(CREATED, item.Key);
                else if (before[item.Key] != item.Value) Tell(CHANGED, item.Key);
            foreach (string key in before.Keys)
                if (!now.ContainsKey(key)) Tell(DELETED, key);
        }

        private void Tell(int msg, string key)
        {
            string[] k = key.Split(':');
            int oid;
            int.TryParse(k[1], out oid);
            lock (windows)
                foreach (IntPtr hwnd in windows)
                {
                    Message m = Message.Create(hwnd, msg, new IntPtr(oid), new IntPtr(FolderOid(k[0])));
                    MessageWindow.PostMessage(ref m);
                }
        }

        /// <summary>
        /// A default folder: its id, and the notification setting, which is always on here.
        /// </summary>
        private class Folder : IItem
        {
            private int oid;

            public Folder(int oid)
            {
                this.oid = oid;
            }

            public void get_Oid(out int poid) { poid = oid; }
            /// <summary>
            /// In this stub SetProps stores nothing and always returns S_OK, and Save does nothing;
            /// on the phone, SetProps sets the item's properties and Save commits them.
            /// </summary>
            public HRESULT SetProps(int ulFlags, int cProps, byte[] rgVals) { return HRESULT.S_OK; }
            public void Save() { }

            public HRESULT GetProps(int[] rgPropID, int ulFlags, int cProps, ref IntPtr prgVals, ref int pcbBuffer, IntPtr hHeap) { throw new NotSupportedException(); }
            public void Delete() { throw new NotSupportedException(); }
            public void Display(IntPtr hwndParent) { throw new NotSupportedException(); }
            public void Edit(IntPtr hwndParent) { throw new NotSupportedException(); }
            public IItem Copy() { throw new NotSupportedException(); }
            public void OpenProperty(Int32 propID, UInt32 dwMode, out object ppStream) { throw new NotSupportedException(); }
            public void get_DefaultItemType(out int polItem) { throw new NotSupportedException(); }
            public void get_Application(out object ppolApp) { throw new NotSupportedException(); }
            public void get_Parent(out object ppIFolder) { throw new NotSupportedException(); }
            public void AddCategory(String pszwCategory) { throw new NotSupportedException(); }
            public void RemoveCategory(String pszwCategory) { throw new NotSupportedException(); }
        }
    }
}
