using System.Drawing;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model
{
    /// <summary>
    /// Where to paint: OffSet added to an element's Bounds gives its place on G.
    /// </summary>
    public class TLPaintEventArgs : TLEventArgs
    {
        private ITLGraphics g;
        private Point offset;

        public TLPaintEventArgs()
        {
        }

        public TLPaintEventArgs(ITLGraphics g)
        {
            this.g = g;
        }

        public TLPaintEventArgs(ITLGraphics g, Point offset)
        {
            this.g = g;
            this.offset = offset;
        }

        public ITLGraphics G { get { return g; } set { g = value; } }
        public Point OffSet { get { return offset; } set { offset = value; } }
    }
}
