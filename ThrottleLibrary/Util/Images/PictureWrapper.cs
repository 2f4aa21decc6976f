using System.Drawing;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// A bitmap drawn in memory, shown as an image.
    /// </summary>
    public class PictureWrapper : ThrottleImage
    {
        public PictureWrapper(Bitmap bitmap) : base(bitmap)
        {
        }
    }
}
