using System;
using System.Drawing;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// An image of the launcher. One loaded from a path (path set) is shared through
    /// ThrottleImageCache: each user disposes it once, and it can be recovered after that.
    /// </summary>
    public class ThrottleImage : IDisposable
    {
        private Bitmap bitmap;
        private int width, height;
        /// <summary>
        /// The cache key the image was loaded from; null for an image made in memory.
        /// </summary>
        public string path = null;
        internal int users = 1;

        public ThrottleImage(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            width = bitmap.Width;
            height = bitmap.Height;
        }

        public int Width { get { return width; } }
        public int Height { get { return height; } }

        /// <summary>
        /// The pixels; null once the image is disposed.
        /// </summary>
        public Bitmap Bitmap { get { return bitmap; } }

        public bool CanBeRecovered { get { return path != null; } }

        /// <summary>
        /// Takes the image again after it was disposed, reloading it if nobody else holds it.
        /// </summary>
        public void Recover()
        {
            if (path == null) return;
            if (bitmap == null)
                bitmap = ThrottleImageCache.Reload(this);
            else
                ThrottleImageCache.Retake(this);
        }

        public void Draw(TLGraphics g, int x, int y, int w, int h)
        {
            g.DrawImage(this, new Rectangle(x, y, w, h));
        }

        public virtual void Dispose()
        {
            if (bitmap == null) return;
            if (path == null || ThrottleImageCache.Release(this))
            {
                bitmap.Dispose();
                bitmap = null;
            }
        }
    }
}
