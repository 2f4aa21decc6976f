using System.Drawing;

namespace ThrottleLibrary.Util
{
    public static class GraphicHelper
    {
        /// <summary>
        /// A copy of src turned clockwise by angle degrees (a multiple of 90); flip 1 also mirrors
        /// it left to right.
        /// </summary>
        public static Bitmap Bitmap_Rotate(int angle, int flip, Bitmap src)
        {
            Bitmap b = (Bitmap)src.Clone();
            RotateFlipType type = (RotateFlipType)(((angle / 90) % 4 + 4) % 4 + (flip != 0 ? 4 : 0));
            b.RotateFlip(type);
            return b;
        }
    }
}
