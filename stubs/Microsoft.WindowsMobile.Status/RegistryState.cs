// Stand-in for Microsoft.WindowsMobile.Status.RegistryState of the Windows Mobile SDK: tells when
// a registry value changes. The phone tells at once; this stand-in looks at the value (in Mono's
// registry) twice a second and raises Changed from its timer's thread.
using System;
using System.Threading;
using Microsoft.Win32;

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

    public class RegistryState : IDisposable
    {
        private string key, valueName;
        private object last;
        private Timer timer;

        public event ChangeEventHandler Changed;

        public RegistryState(string key, string valueName, bool trackChanges)
        {
            this.key = key;
            this.valueName = valueName;
            last = CurrentValue;
            if (trackChanges)
                timer = new Timer(Check, null, 500, 500);
        }

        public object CurrentValue
        {
            get { return Registry.GetValue(key, valueName, null); }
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
