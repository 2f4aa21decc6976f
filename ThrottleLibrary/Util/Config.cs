using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The configuration of a theme: the attributes of the configuration element of its
    /// config.xml, its variables with the user's values from vars.xml, and its skins. The last one
    /// read is Current.
    /// </summary>
    public class Config
    {
        public static Config Current = null;

        /// <summary>
        /// The theme folder, written with backslashes.
        /// </summary>
        public string path;
        /// <summary>
        /// 2 on a screen whose shorter side has 480 pixels or more, else 1; sizes in themes are
        /// multiplied by it.
        /// </summary>
        public int VGACompat;
        public bool showselectedpage;
        public bool truetrasparency;
        public Skin skin;
        private XmlNode configuration;
        private Dictionary<string, string> values = new Dictionary<string, string>();
        private Dictionary<string, Skin> skins = new Dictionary<string, Skin>();
        private static Regex variable = new Regex("#@([^#]+)#");
        private static Regex localised = new Regex("#L:([^#]*)#");

        public Config(XmlNode configuration, XmlDocument vars, string path)
        {
            this.configuration = configuration;
            this.path = path.Replace('/', '\\');
            Current = this;
            System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;
            VGACompat = Math.Min(screen.Width, screen.Height) >= 480 ? 2 : 1;
            AddVariables("", configuration);
            if (vars != null && vars.DocumentElement != null)
                foreach (XmlElement var in vars.DocumentElement.GetElementsByTagName("var"))
                    values[var.GetAttribute("name")] = var.GetAttribute("value");
            showselectedpage = Attribute("showselectedpage").ToLower() == "true";
            truetrasparency = Attribute("truetrasparency").ToLower() == "true";
            skin = new Skin(null, null);
            foreach (XmlNode node in configuration.ChildNodes)
            {
                if (node.Name == "skin")
                {
                    XmlAttribute name = node.Attributes["name"];
                    if (name == null)
                        skin = new Skin(node, null);
                    else
                        skins[name.Value] = new Skin(node, skin);
                }
            }
        }

        /// <summary>
        /// The defaults of the variables a configuration element declares; a widget's are named
        /// "widget.variable". A value the user set stays.
        /// </summary>
        public void AddVariables(string prefix, XmlNode configuration)
        {
            foreach (XmlElement var in configuration.SelectNodes("variables/var"))
            {
                string name = (prefix.Length > 0 ? prefix + "." : "") + var.GetAttribute("name");
                if (!values.ContainsKey(name))
                    values[name] = var.GetAttribute("default");
            }
        }

        /// <summary>
        /// The height the theme asks for, 0 when it asks for none.
        /// </summary>
        public int Height
        {
            get
            {
                int height;
                return int.TryParse(Attribute("height"), out height) ? height : 0;
            }
        }

        public bool HideBottomBar
        {
            get { return Attribute("hidebottombar").ToLower() == "true"; }
        }

        /// <summary>
        /// The skin of a name, the theme's own when it has none of that name.
        /// </summary>
        public Skin GetSkin(string name)
        {
            Skin s;
            return name != null && skins.TryGetValue(name, out s) ? s : skin;
        }

        /// <summary>
        /// The text with its configuration variables (#@Name#) and localised texts (#L:text#) put
        /// in; runtime values (#$name#) are left for later.
        /// </summary>
        public string parse(string s)
        {
            if (s == null) return null;
            s = variable.Replace(s, delegate(Match m)
            {
                string value;
                return values.TryGetValue(m.Groups[1].Value, out value) ? value : "";
            });
            return localised.Replace(s, delegate(Match m) { return MultiHandler.Get(m.Groups[1].Value); });
        }

        public static string Solve(string s)
        {
            return Current == null ? s : Current.parse(s);
        }

        /// <summary>
        /// Forgets the current theme before another one is read.
        /// </summary>
        public static void ResetConfig()
        {
            Current = null;
        }

        private string Attribute(string name)
        {
            XmlAttribute attribute = configuration.Attributes[name];
            return attribute == null ? "" : attribute.Value;
        }
    }
}
