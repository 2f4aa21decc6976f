/*
 * Double-buffers plugin rows. Set and Clear edit a staged table under a lock. Commit copies that
 * table, swaps the copy in as the committed one, and has Publish write it into Variables, blanking
 * any cells the previous commit had. Get reads only the committed table, so it never sees rows
 * that are still being staged.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ThrottleLauncher.PluginFrameWork;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros.plugins
{
    /// <summary>
    /// The rows a data source writes. Commit publishes them, on the window's thread, as the
    /// runtime values #$plugin.row.key# (a key no longer set reads "") and #$plugin.Count#, one
    /// more than the last row.
    /// </summary>
    public class PluginStore : Store
    {
        private string name;
        private Control window;
        /// <summary>
        /// Only Set and Clear modify staged. committed is replaced whole by Commit and never
        /// edited, so a reference taken under the lock stays consistent.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> staged = new Dictionary<int, Dictionary<string, string>>();
        private Dictionary<int, Dictionary<string, string>> committed = new Dictionary<int, Dictionary<string, string>>();

        public PluginStore(string name, Control window)
        {
            this.name = name;
            this.window = window;
        }

        public void Clear()
        {
            // Only the staged rows are cleared. Committed values and published variables remain
            // until the next Commit.
            lock (staged) staged.Clear();
        }

        public void Set(int row, string key, string value)
        {
            lock (staged)
            {
                Dictionary<string, string> r;
                if (!staged.TryGetValue(row, out r))
                    staged[row] = r = new Dictionary<string, string>();
                // null is stored as "", and a later Set on the same row and key overwrites it.
                r[key] = value ?? "";
            }
        }

        /// <summary>
        /// The committed value of a cell, "" when it has none.
        /// </summary>
        public string Get(int row, string key)
        {
            // Locks staged because Commit swaps committed inside that same lock.
            lock (staged)
            {
                Dictionary<string, string> r;
                string v;
                return committed.TryGetValue(row, out r) && r.TryGetValue(key, out v) ? v : "";
            }
        }

        public void Commit()
        {
            Dictionary<int, Dictionary<string, string>> before, now = new Dictionary<int, Dictionary<string, string>>();
            lock (staged)
            {
                foreach (KeyValuePair<int, Dictionary<string, string>> r in staged)
                    now[r.Key] = new Dictionary<string, string>(r.Value);
                before = committed;
                committed = now;
            }
            MethodInvoker publish = delegate { Publish(before, now); };
            // From another thread, publishing is posted to the window's thread and Commit returns
            // at once. Without a window, or when already on that thread, it runs inline.
            if (window != null && window.InvokeRequired)
                window.BeginInvoke(publish);
            else
                publish();
        }

        private void Publish(Dictionary<int, Dictionary<string, string>> before, Dictionary<int, Dictionary<string, string>> now)
        {
            // A plugin left running after its window closed publishes nothing.
            if (window != null && window.IsDisposed) return;
            int count = 0;
            // Cells the previous commit had but this one lacks are blanked first. For example, a
            // row 2 key a that has since gone sets name.2.a to "".
            foreach (KeyValuePair<int, Dictionary<string, string>> r in before)
                foreach (string key in r.Value.Keys)
                    if (!now.ContainsKey(r.Key) || !now[r.Key].ContainsKey(key))
                        Variables.Set(name + "." + r.Key + "." + key, "");
            foreach (KeyValuePair<int, Dictionary<string, string>> r in now)
            {
                foreach (KeyValuePair<string, string> cell in r.Value)
                    Variables.Set(name + "." + r.Key + "." + cell.Key, cell.Value);
                // Count is the largest row index plus one, not the number of rows. Rows 0 and 5
                // give 6, and an empty commit gives 0.
                count = System.Math.Max(count, r.Key + 1);
            }
            Variables.Set(name + ".Count", count.ToString());
        }
    }
}
