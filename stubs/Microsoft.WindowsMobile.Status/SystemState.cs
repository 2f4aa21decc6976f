// Stand-in for Microsoft.WindowsMobile.Status.SystemState of the Windows Mobile SDK, for the clock
// properties only: DateTimeLocal is the local time to the minute, TimeDay the local date. The
// phone tells of a change at once; this stand-in looks at the clock every second and raises
// Changed from its timer's thread.
using System;
using System.Threading;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        DateTimeLocal,
        TimeDay
    }

    public class SystemState : IDisposable
    {
        private SystemProperty property;
        private object last;
        private Timer timer;

        public event ChangeEventHandler Changed;

        public SystemState(SystemProperty property)
            : this(property, true)
        {
        }

        public SystemState(SystemProperty property, bool trackChanges)
        {
            this.property = property;
            last = CurrentValue;
            if (trackChanges)
                timer = new Timer(Check, null, 1000, 1000);
        }

        public object CurrentValue
        {
            get
            {
                DateTime now = DateTime.Now;
                if (property == SystemProperty.TimeDay) return now.Date;
                return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMinute));
            }
        }

        private void Check(object state)
        {
            object now = CurrentValue;
            if (!Equals(now, last))
            {
                last = now;
                ChangeEventHandler changed = Changed;
                if (changed != null) changed(this, new ChangeEventArgs(now));
            }
        }

        public void Dispose()
        {
            if (timer != null) timer.Dispose();
            timer = null;
        }
    }
}
