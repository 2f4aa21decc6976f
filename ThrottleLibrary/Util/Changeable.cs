using System;

namespace ThrottleLibrary.Util
{
    public delegate void ThrottleChangedEventHandler(Changeable sender, ThrottleChangedEventsArgs args);

    /// <summary>
    /// A value that changes while the launcher runs. Changed may be raised on any thread. Who
    /// shows the value registers it in a ListenerPool, which keeps it up to date while
    /// registered.
    /// </summary>
    public abstract class Changeable
    {
        public event ThrottleChangedEventHandler Changed;

        protected void OnChanged()
        {
            ThrottleChangedEventHandler changed = Changed;
            if (changed != null)
                changed(this, new ThrottleChangedEventsArgs());
        }

        public void RegisterUpdate(ListenerPool pool)
        {
            if (pool != null) pool.Register(this);
        }

        public void UnregisterUpdate(ListenerPool pool)
        {
            if (pool != null) pool.Unregister(this);
        }

        /// <summary>
        /// Looks at the source again; a pool calls this while the value is registered.
        /// </summary>
        internal virtual void Poll()
        {
        }
    }
}
