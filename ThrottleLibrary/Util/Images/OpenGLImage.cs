using System.Drawing;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// An image held as a texture of the hardware renderer, drawn with its own Alpha (0 to 255).
    /// </summary>
    public class OpenGLImage : ThrottleImage
    {
        private OpenGLES.Texture texture;
        public byte Alpha = 255;

        public OpenGLImage(OpenGLES.Texture texture) : base(texture.Bitmap)
        {
            this.texture = texture;
        }

        public OpenGLImage(ThrottleImage image) : this(new OpenGLES.Texture(new Bitmap(image.Bitmap)))
        {
        }

        public OpenGLES.Texture Texture { get { return texture; } }
    }
}
