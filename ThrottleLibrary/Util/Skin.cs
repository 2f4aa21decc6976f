/*
 * Builds a skin in two passes. First every field is copied from the parent, or set to built-in
 * defaults when there is no parent. Then each attribute present on the node overrides its field.
 * Attribute text goes through Config.Solve before it is parsed, and relative image paths are
 * joined to the current configuration's folder before ImageFactory loads them.
 */
using System.Drawing;
using System.Xml;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The look of a theme, from a skin element of its configuration: images by path, numbers,
    /// fonts ("family,size,style"), colours ("r,g,b") and the selection rectangle ("x,y,w,h").
    /// What the element leaves out comes from the skin it derives from, or a default.
    /// </summary>
    public class Skin
    {
        /// <summary>
        /// Inherited fields share the parent's objects by reference, so a child starts with the
        /// very same images and fonts.
        /// </summary>
        public ThrottleImage buttonback, selImage, rowbackimage;
        public int buttonbackmargin, clickedreduction, icontextSpacing, iconmaxtext;
        public Font textfont, icontextfont;
        public Color textColor, icontextColor, lineColor;
        public Rectangle selpos;
        public Image backgroundImage, rowbackgroundImage;

        public Skin(XmlNode node, Skin parent)
        {
            if (parent != null)
            {
                buttonback = parent.buttonback; selImage = parent.selImage; rowbackimage = parent.rowbackimage;
                buttonbackmargin = parent.buttonbackmargin; clickedreduction = parent.clickedreduction;
                icontextSpacing = parent.icontextSpacing; iconmaxtext = parent.iconmaxtext;
                textfont = parent.textfont; icontextfont = parent.icontextfont;
                textColor = parent.textColor; icontextColor = parent.icontextColor; lineColor = parent.lineColor;
                selpos = parent.selpos;
                backgroundImage = parent.backgroundImage; rowbackgroundImage = parent.rowbackgroundImage;
            }
            else
            {
                // Without a parent, buttonbackmargin, selpos and every image keep their zero or
                // null defaults.
                clickedreduction = 2;
                icontextSpacing = 2;
                iconmaxtext = 12;
                textfont = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular);
                icontextfont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
                textColor = Color.White;
                icontextColor = Color.White;
                lineColor = Color.Gray;
            }
            // With no node, the skin is an exact copy of the parent, or of the defaults.
            if (node == null) return;
            buttonback = Picture(node, "buttonback", buttonback);
            selImage = Picture(node, "selimage", selImage);
            rowbackimage = Picture(node, "rowbackimage", rowbackimage);
            // int.Parse throws FormatException when an attribute is present but is not an integer.
            buttonbackmargin = Number(node, "buttonbackmargin", buttonbackmargin);
            clickedreduction = Number(node, "clickedreduction", clickedreduction);
            icontextSpacing = Number(node, "icontextspacing", icontextSpacing);
            iconmaxtext = Number(node, "iconmaxtext", iconmaxtext);
            // Each attribute is looked up and solved twice: once to test that it is present, and
            // once to parse it.
            if (Value(node, "textfont") != null) textfont = Tools.getFontFromString(Value(node, "textfont"));
            if (Value(node, "icontextfont") != null) icontextfont = Tools.getFontFromString(Value(node, "icontextfont"));
            if (Value(node, "textcolor") != null) textColor = Tools.getColorFromString(Value(node, "textcolor"));
            if (Value(node, "icontextcolor") != null) icontextColor = Tools.getColorFromString(Value(node, "icontextcolor"));
            if (Value(node, "linecolor") != null) lineColor = Tools.getColorFromString(Value(node, "linecolor"));
            if (Value(node, "selpos") != null)
            {
                // Needs at least four comma-separated integers. Fewer parts throw
                // IndexOutOfRangeException, and any extra parts are ignored.
                string[] r = Value(node, "selpos").Split(',');
                selpos = new Rectangle(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), int.Parse(r[3]));
            }
            // null is passed as the default here, so a missing attribute leaves the inherited
            // Image untouched. Only the Bitmap of a loaded image is kept.
            ThrottleImage back = Picture(node, "background", null);
            if (back != null) backgroundImage = back.Bitmap;
            ThrottleImage rowBack = Picture(node, "rowbackground", null);
            if (rowBack != null) rowbackgroundImage = rowBack.Bitmap;
        }

        private static string Value(XmlNode node, string name)
        {
            // The attribute name must match exactly, and null means the attribute is absent.
            XmlAttribute a = node.Attributes[name];
            return a == null ? null : Config.Solve(a.Value);
        }

        private static int Number(XmlNode node, string name, int def)
        {
            string v = Value(node, name);
            return v == null ? def : int.Parse(v);
        }

        private static ThrottleImage Picture(XmlNode node, string name, ThrottleImage def)
        {
            string v = Value(node, name);
            if (v == null) return def;
            // A leading backslash marks an absolute path. Any other value is joined to the
            // configuration path, for example "img\\a.png" with path "\\T" gives
            // "\\T\\img\\a.png". When Config.Current is null, the value passes through unchanged.
            if (!v.StartsWith("\\") && Config.Current != null)
                v = Config.Current.path + "\\" + v;
            return ImageFactory.GetInstance(Tools.ParsePath(v));
        }
    }
}
