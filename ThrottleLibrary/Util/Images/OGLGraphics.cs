/*
 * Wraps a Graphics so drawing can share one alpha and one rotation. Setting Rotation or
 * RotationCenter rebuilds the Graphics transform at once, and Transparency scales the alpha of
 * every string and image drawn afterwards. Fonts for glyph runs come from a process-wide cache
 * that is guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// The hardware renderer's graphics: textures and glyph runs drawn with a global alpha and a
    /// rotation (degrees about RotationCenter).
    /// </summary>
    public class OGLGraphics : TLGraphics, ITLGraphicsExt
    {
        private static Dictionary<Font, Font> fonts = new Dictionary<Font, Font>();
        private byte transparency = 255;
        private float rotation;
        private Point rotationCenter, rotationCenterOrig;

        public OGLGraphics(Graphics g) : base(g)
        {
        }

        public byte Transparency { get { return transparency; } set { transparency = value; } }
        /// <summary>
        /// Both setters apply the transform immediately, so they take effect on the drawing calls
        /// that follow.
        /// </summary>
        public float Rotation { get { return rotation; } set { rotation = value; Transform(); } }
        public Point RotationCenter { get { return rotationCenter; } set { rotationCenter = value; Transform(); } }
        /// <summary>
        /// This value is only stored, and Transform never reads it.
        /// </summary>
        public Point RotationCenterOrig { get { return rotationCenterOrig; } set { rotationCenterOrig = value; } }

        private void Transform()
        {
            // Starting from identity each time keeps rotations from piling up. The center is moved
            // to the origin, rotated about, and moved back.
            Graphics.ResetTransform();
            if (rotation != 0)
            {
                Graphics.TranslateTransform(rotationCenter.X, rotationCenter.Y);
                Graphics.RotateTransform(rotation);
                Graphics.TranslateTransform(-rotationCenter.X, -rotationCenter.Y);
            }
        }

        /// <summary>
        /// The font prepared for glyph runs, made once for each font.
        /// </summary>
        public static Font GetFont(Font font)
        {
            lock (fonts)
            {
                Font f;
                // Lookup uses the Font's own equality. The clone is reused for every later request
                // for that font and is never removed.
                if (!fonts.TryGetValue(font, out f))
                    fonts[font] = f = (Font)font.Clone();
                return f;
            }
        }

        public OpenGLES.GlyphRun GetGlyph(string text, StringFormat format, Font font, Size size)
        {
            return new OpenGLES.GlyphRun(text, GetFont(font), format, size);
        }

        public void DrawString(OpenGLES.GlyphRun run, Brush brush, RectangleF layout)
        {
            // Only a SolidBrush's colour is used, and any other brush draws in black.
            Color c = brush is SolidBrush ? ((SolidBrush)brush).Color : Color.Black;
            // Scales the colour's own alpha by Transparency with integer division. For example,
            // alpha 200 at transparency 128 gives 25600 / 255 = 100.
            using (SolidBrush b = new SolidBrush(Color.FromArgb(c.A * transparency / 255, c)))
                Graphics.DrawString(run.Text, run.Font, b, layout, run.Format);
        }

        public new void DrawImage(ThrottleImage image, Rectangle dest)
        {
            Bitmap b = image.Bitmap;
            // An image without a bitmap draws nothing.
            if (b == null) return;
            // The global transparency is multiplied by the image's own Alpha when it is an
            // OpenGLImage. For example, 255 and 128 give 128, which Matrix33 applies as a 0 to 1
            // factor on each pixel's alpha.
            int alpha = transparency * (image is OpenGLImage ? ((OpenGLImage)image).Alpha : 255) / 255;
            using (ImageAttributes ia = new ImageAttributes())
            {
                ColorMatrix cm = new ColorMatrix();
                cm.Matrix33 = alpha / 255f;
                ia.SetColorMatrix(cm);
                Graphics.DrawImage(b, dest, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, ia);
            }
        }

        /// <summary>
        /// The explicit interface member sends calls made through ITLGraphics to the hiding
        /// DrawImage above, not to the base one.
        /// </summary>
        void ITLGraphics.DrawImage(ThrottleImage image, Rectangle dest)
        {
            DrawImage(image, dest);
        }
    }
}
