using System.Drawing;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.model.inst
{
    /// <summary>
    /// Shows a picture stretched over its bounds; while AutoSize it takes the picture's size. The
    /// picture belongs to whoever gave it.
    /// </summary>
    public class Image : RootObject
    {
        private ThrottleImage picture;
        private bool expand;

        public Image()
        {
            Paint += new TLPaintEventHandler(Image_Paint);
        }

        public ThrottleImage Picture
        {
            get { return picture; }
            set
            {
                picture = value;
                if (picture != null && AutoSize)
                    Resize(picture.Width, picture.Height);
                Invalidate();
            }
        }

        /// <summary>
        /// A small tile is stretched over the bounds however large they are.
        /// </summary>
        public bool ExpandIfNecesary
        {
            set { expand = value; }
        }

        private void Image_Paint(RootObject sender, TLPaintEventArgs args)
        {
            if (picture == null || picture.Bitmap == null) return;
            Rectangle r = Bounds;
            r.Offset(args.OffSet.X, args.OffSet.Y);
            args.G.DrawImage(picture, r);
        }
    }
}
