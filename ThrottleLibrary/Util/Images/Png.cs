using System.Drawing;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// A blank ARGB image that can be drawn into through its device context,
    /// png.innerpng.hDC.
    /// </summary>
    public class Png : ThrottleImage
    {
        public class Surface
        {
            public BM_Buffer innerpng;
        }

        public Surface png = new Surface();

        public Png(int w, int h) : this(new BM_Buffer(w, h, true))
        {
        }

        private Png(BM_Buffer buffer) : base(buffer.Bitmap)
        {
            png.innerpng = buffer;
        }

        public override void Dispose()
        {
            png.innerpng.Dispose();
        }
    }
}
