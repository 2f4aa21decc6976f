using System.Drawing;

namespace ThrottleLibrary.model
{
    /// <summary>
    /// The size before and after a resize; the fields are rewritten when the args are reused.
    /// </summary>
    public class TLResizedEventArgs : TLEventArgs
    {
        public Size old;
        public Size new_sz;

        public TLResizedEventArgs(Size old, Size new_sz)
        {
            this.old = old;
            this.new_sz = new_sz;
        }

        public Size Old { get { return old; } }
        public Size New { get { return new_sz; } }
    }
}
