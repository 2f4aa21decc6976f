using System;
using System.Drawing;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The class encapsulates some geometrical methods
    /// to do operations on a 2D space.
    /// </summary>
    public class Geometry
    {
        /// <summary>
        /// Distance between to points
        /// </summary>
        /// <param name="p1">First point</param>
        /// <param name="p2">Second point</param>
        /// <returns>The distance between the points</returns>
        public static float Distance(Point p1, Point p2)
        {
            // Euclidean distance; the double result is narrowed to float only at the end.
            return (float)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Return the center of the rectangle
        /// </summary>
        /// <param name="r">The rectangle</param>
        /// <returns>The center</returns>
        public static Point Center(Rectangle r)
        {
            // Integer division rounds down, so a rectangle at X 10 with width 5 has its center at
            // X 12.
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }
    }
}
