// Stand-in for Microsoft.WindowsMobile.Status.StateBase of the Windows Mobile SDK: a state that
// tells when its value changes. The phone tells at once; this stand-in looks at the value every
// period and raises Changed from its timer's thread.
using System;
using System.Threading;

namespace Microsoft.WindowsMobile.Status
{
    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class ChangeEventArgs : EventArgs
    {
        private object newValue;

        public ChangeEventArgs(object newValue)
        {
            this.newValue = newValue;
        }

        public object NewValue { get { return newValue; } }
    }

    public abstract class StateBase : IDisposable
    {
        private object last;
        private Timer timer;

        public event ChangeEventHandler Changed;

        public abstract object CurrentValue { get; }

        /// <summary>
        /// Takes the value now, and with trackChanges looks at it again every period (ms).
        /// </summary>
        protected void Track(bool trackChanges, int period)
        {
            last = CurrentValue;
            if (trackChanges)
                timer = new Timer(Check, null, period, period);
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
