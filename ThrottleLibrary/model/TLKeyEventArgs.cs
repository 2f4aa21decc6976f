using System.Windows.Forms;

namespace ThrottleLibrary.model
{
    /// <summary>
    /// A key from the host window.
    /// </summary>
    public class TLKeyEventArgs : TLEventArgs
    {
        private Keys keyData;

        public TLKeyEventArgs(Keys keyData)
        {
            this.keyData = keyData;
        }

        public Keys KeyData { get { return keyData; } }
    }
}
