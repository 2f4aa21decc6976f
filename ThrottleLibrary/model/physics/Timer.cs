using System;
using System.Collections.Generic;

namespace ThrottleLibrary.model.physics
{
    /// <summary>
    /// The animation tick shared by movements and animations, about 50 times a second on the
    /// thread that first adds a handler. A handler added twice is called once; handlers may add or
    /// remove themselves while a tick runs; the tick stops when no handler is left.
    /// </summary>
    public static class Timer
    {
        private static List<EventHandler> handlers = new List<EventHandler>();
        private static System.Windows.Forms.Timer timer;

        public static void AddTimer(EventHandler h)
        {
            if (handlers.Contains(h)) return;
            handlers.Add(h);
            if (timer == null)
            {
                timer = new System.Windows.Forms.Timer();
                timer.Interval = 20;
                timer.Tick += new EventHandler(Tick);
            }
            timer.Enabled = true;
        }

        public static void RemoveTimer(EventHandler h)
        {
            handlers.Remove(h);
        }

        /// <summary>
        /// Calls every handler once; the host's paint cycle may tick this way too.
        /// </summary>
        public static void Tick(object sender, EventArgs e)
        {
            foreach (EventHandler h in handlers.ToArray())
                if (handlers.Contains(h))
                    h(sender, e);
            if (handlers.Count == 0 && timer != null)
                timer.Enabled = false;
        }
    }
}
