// Stand-in for Microsoft.WindowsCE.Forms.InputPanel of the Windows Mobile SDK: the phone's
// on-screen keyboard (SIP). This machine has a real keyboard, so the panel only keeps its state.
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
    }
}
