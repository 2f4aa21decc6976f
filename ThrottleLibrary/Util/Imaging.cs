using System.Drawing;
using System.IO;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Pictures of any size, read for their size or as a thumbnail.
    /// </summary>
    public static class Imaging
    {
        public static Size getImageSize(string path)
        {
            using (Image image = Image.FromFile(new FileInfo(path).FullName))
                return image.Size;
        }

        /// <summary>
        /// The picture scaled to w x h, not shared.
        /// </summary>
        public static ThrottleImage GetThumbnail(string path, int w, int h)
        {
            using (Image image = Image.FromFile(new FileInfo(path).FullName))
                return new ThrottleImage(new Bitmap(image, w, h));
        }
    }
}
