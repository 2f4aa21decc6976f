using System;
using System.Xml;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The configuration of a theme: the attributes of the configuration element of its
    /// config.xml, with the user's values of its variables from vars.xml. The last one read is
    /// Current.
    /// </summary>
    public class Config
    {
        public static Config Current = null;

        /// <summary>
        /// The theme folder.
        /// </summary>
        public string path;
        private XmlNode configuration;

        public Config(XmlNode configuration, XmlDocument vars, string path)
        {
            this.configuration = configuration;
            this.path = path;
            Current = this;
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
