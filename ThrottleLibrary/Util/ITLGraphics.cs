using System;
using System.Drawing;
using System.Drawing.Imaging;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// What the model draws with. ClipContains tells whether an area meets the clip, so that only
    /// what shows is painted.
    /// </summary>
    public interface ITLGraphics
    {
        Region Clip { get; set; }
        Rectangle ClipBounds { get; }
        bool ClipContains(Rectangle rect);
        bool ClipContains(Region region);
        IntPtr GetHdc();
        void ReleaseHdc();
        SizeF MeasureString(string text, Font font);
        void DrawImage(ThrottleImage image, Rectangle dest);
        void DrawImage(Image image, Rectangle dest, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes);
        void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
        void DrawString(string text, Font font, Brush brush, RectangleF layout, StringFormat format);
    }
}
