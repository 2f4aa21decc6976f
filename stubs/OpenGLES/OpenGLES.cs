// Plain stand-in for the managed OpenGL ES binding (namespace OpenGLES) of the phone's hardware
// renderer. No renderer is rebuilt here: a texture is a bitmap and a glyph run is the text to
// draw, which the launcher's OGLGraphics draws with GDI+.
using System.Drawing;
using System.IO;

namespace OpenGLES
{
    public class Texture
    {
        private Bitmap bitmap;

        public Texture(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public Bitmap Bitmap { get { return bitmap; } }

        public static Texture LoadStream(Stream stream, bool transparent)
        {
            using (Bitmap b = new Bitmap(stream))
                return new Texture(new Bitmap(b));
        }
    }

    public class GlyphRun
    {
        public string Text;
        public Font Font;
        public StringFormat Format;
        public Size Size;

        public GlyphRun(string text, Font font, StringFormat format, Size size)
        {
            Text = text;
            Font = font;
            Format = format;
            Size = size;
        }
    }
}
