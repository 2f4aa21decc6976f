/*
 * Stores a move as four integers split out of two Points. All four stay settable after
 * construction.
 */
using System.Drawing;

namespace ThrottleLibrary.model
{
    /// <summary>
    /// The position before and after a move.
    /// </summary>
    public class TLMovedEventArgs : TLEventArgs
    {
        private int xOld, yOld, xNew, yNew;

        /// <summary>
        /// Point is a value type, so the coordinates are copied here and later changes to the
        /// caller's Points have no effect.
        /// </summary>
        public TLMovedEventArgs(Point old, Point current)
        {
            xOld = old.X;
            yOld = old.Y;
            xNew = current.X;
            yNew = current.Y;
        }

        public int XOld { get { return xOld; } set { xOld = value; } }
        public int YOld { get { return yOld; } set { yOld = value; } }
        public int XNew { get { return xNew; } set { xNew = value; } }
        public int YNew { get { return yNew; } set { yNew = value; } }
    }
}
