using System.Drawing;
using System.Windows.Forms;

namespace ThrottleLibrary.model
{
    /// <summary>
    /// A pointer position and button. Containers rewrite X and Y into their children's
    /// coordinates, and Point follows them.
    /// </summary>
    public class TLMouseEventArgs : TLEventArgs
    {
        private int x, y;
        private MouseButtons button;

        public TLMouseEventArgs(Point p, MouseButtons b)
        {
            x = p.X;
            y = p.Y;
            button = b;
        }

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public Point Point { get { return new Point(x, y); } }
        public MouseButtons Button { get { return button; } }
    }
}
