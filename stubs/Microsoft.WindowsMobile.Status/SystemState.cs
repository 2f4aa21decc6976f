// Stand-in for Microsoft.WindowsMobile.Status.SystemState of the Windows Mobile SDK, for the clock
// properties only: DateTimeLocal is the local time to the minute, TimeDay the local date. It looks
// at the clock every second (see StateBase).
using System;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        DateTimeLocal,
        TimeDay
    }

    public class SystemState : StateBase
    {
        private SystemProperty property;

        public SystemState(SystemProperty property)
            : this(property, true)
        {
        }

        public SystemState(SystemProperty property, bool trackChanges)
        {
            this.property = property;
            Track(trackChanges, 1000);
        }

        public override object CurrentValue
        {
            get
            {
                DateTime now = DateTime.Now;
                if (property == SystemProperty.TimeDay) return now.Date;
                return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMinute));
            }
        }
    }
}
