/*
 * Shows a separator line in a theme. The macro is built from a theme node or from a bare name, and
 * in Init it creates an inner model.inst.Separator, styles it from the Skin and adds it as its
 * child. Direction can be set before or after Init, and the field keeps it so that the inner
 * separator Init creates picks it up.
 */
using ThrottleLibrary.Util;
using System.Xml;
using ThrottleLibrary.model.inst;
using System.Drawing;

namespace ThrottleLibrary.model.macros
{
    public class Separator : IMacro
    {
        internal const int VERTICAL = 0;
        internal const int HORIZONTAL = 1;

        public model.inst.Separator MySeparator;
        /// <summary>
        /// Holds the direction that Init gives the inner separator it creates; the property also
        /// passes straight through to any inner separator already there.
        /// </summary>
        int direction = -1;

        public Separator(XmlNode Node, PageContainerWrapper GlobalContainer)
            : base(Node, GlobalContainer)
        {
        }

        public Separator(string name, PageContainerWrapper GlobalContainer)
            :base(CreateSeparator(name), GlobalContainer)
        {
            MySeparator = new model.inst.Separator();
        }

        /// <summary>
        /// Wraps the name in a bare separator element, so the base constructor gets a node as if it
        /// had been read from a theme.
        /// </summary>
        static XmlNode CreateSeparator(string name)
        {
            XmlElement el = DummyXML.CreateElement("separator");
            el.SetAttribute("name", name);
            return el;
        }

        public override void Init(Util.ListenerPool lp)
        {
            base.Init(lp);
            this.AutoSize = true;

            MySeparator = new inst.Separator();
            MySeparator.Dock = Dock.Full;
            MySeparator.Direction = direction;
            MySeparator.TextColor = new SolidBrush(Skin.TextColor);
            MySeparator.TextFont = Skin.TextFont;
            MySeparator.LineColor = Skin.LineColor;
            MySeparator.Name = Name;
            this.Add(MySeparator);
        }

        public int Direction
        {
            get
            {
                return (MySeparator == null)?direction:MySeparator.Direction;
            }
            set
            {
                // The value is stored even when an inner separator exists, since Init replaces
                // that separator with a new one that reads this field.
                direction = value;
                if (MySeparator != null)
                {
                    MySeparator.Direction = value;
                }
            }
        }
    }
}
