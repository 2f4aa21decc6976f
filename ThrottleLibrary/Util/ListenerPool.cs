using System;
using System.Collections.Generic;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The values a page or the launcher shows. Once a second, on the thread that made the pool,
    /// each registered value looks at its source; a value registered twice must be unregistered
    /// twice.
    /// </summary>
    public class ListenerPool : IDisposable
    {
        private Dictionary<Changeable, int> registered = new Dictionary<Changeable, int>();
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public ListenerPool()
        {
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        internal void Register(Changeable c)
        {
            lock (registered)
            {
                int n;
                registered.TryGetValue(c, out n);
                registered[c] = n + 1;
            }
        }

        internal void Unregister(Changeable c)
        {
            lock (registered)
            {
                int n;
                if (!registered.TryGetValue(c, out n)) return;
                if (n <= 1) registered.Remove(c);
                else registered[c] = n - 1;
            }
        }

        /// <summary>
        /// Makes every registered value look at its source now.
        /// </summary>
        public void Poll()
        {
            List<Changeable> values;
            lock (registered)
                values = new List<Changeable>(registered.Keys);
            foreach (Changeable c in values)
                c.Poll();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            Poll();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
