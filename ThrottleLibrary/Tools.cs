using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.model.macros.groups;
using ThrottleLibrary.model.macros.plugins;
using ThrottleLibrary.Util;

namespace ThrottleLibrary
{
    /// <summary>
    /// Helpers shared by the launcher and its configuration.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Numbers in settings and themes are written with "." decimals whatever the culture.
        /// </summary>
        public static NumberFormatInfo _NumberFormatInfo = NumberFormatInfo.InvariantInfo;

        /// <summary>
        /// The macros of theme elements, by element name; elements of other names are left out.
        /// They are not initialised: whoever adds them does that.
        /// </summary>
        public static List<RootObject> GetComponents(List<XmlNode> nodes, PageContainerWrapper gc)
        {
            List<RootObject> components = new List<RootObject>();
            foreach (XmlNode node in nodes)
            {
                RootObject ro = null;
                switch (node.Name.ToLower())
                {
                    case "page": ro = new Page(node, gc); break;
                    case "panel": ro = new Panel(node, gc); break;
                    case "row": ro = new Row(node, gc); break;
                    case "icon": ro = new Icono(node, gc); break;
                    case "text": ro = new Texto(node, gc); break;
                    case "clock": ro = new Clock(node, gc); break;
                    case "picture": ro = new Picture(node, gc); break;
                    case "animation": ro = new Animation(node, gc); break;
                    case "separator": ro = new Separator(node, gc); break;
                    case "pagebreak": ro = new PageBreak(node, gc); break;
                    case "widgets": ro = new WidgetGroup(node, gc); break;
                    case "contacts": ro = new ContactsGroup(node, gc); break;
                    case "folderfiles": ro = new FolderFilesGroup(node, gc); break;
                    case "images": ro = new ImagesGroup(node, gc); break;
                    case "recentapps": ro = new RecentAppsGroup(node, gc); break;
                    case "plugin": ro = new PluginMacro(node, gc); break;
                }
                if (ro != null) components.Add(ro);
            }
            return components;
        }

        /// <summary>
        /// The device's root on this machine: the folder that holds My Documents, "" on the
        /// device itself.
        /// </summary>
        private static string DeviceRoot
        {
            get { return Path.GetDirectoryName(PlatformAPIs.GetFolderPath(PlatformAPIs.CSIDL_PERSONAL)).TrimEnd('\\').Replace('/', '\\'); }
        }

        /// <summary>
        /// Expands the path forms of themes: ".\x" is in the theme's folder, "~\x" in the
        /// program's, and "\x" under the device's root.
        /// </summary>
        public static string ParsePath(string path)
        {
            if (path.StartsWith(".\\") && Config.Current != null)
                return Config.Current.path + path.Substring(1);
            if (path.StartsWith("~\\"))
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace('/', '\\') + path.Substring(1);
            string root = DeviceRoot;
            if (path.StartsWith("\\") && !path.ToLower().StartsWith(root.ToLower() + "\\"))
                return root + path;
            return path;
        }

        /// <summary>
        /// "r,g,b", each 0 to 255.
        /// </summary>
        public static Color getColorFromString(string s)
        {
            string[] x = s.Split(',');
            return Color.FromArgb(int.Parse(x[0]), int.Parse(x[1]), int.Parse(x[2]));
        }

        /// <summary>
        /// "family,size" or "family,size,style", e.g. "Tahoma,9,Bold".
        /// </summary>
        public static Font getFontFromString(string s)
        {
            string[] x = s.Split(',');
            FontStyle style = x.Length > 2 ? (FontStyle)Enum.Parse(typeof(FontStyle), x[2].Trim(), true) : FontStyle.Regular;
            return new Font(x[0].Trim(), float.Parse(x[1], _NumberFormatInfo), style);
        }

        public static Skin GetSkin(string name)
        {
            return Config.Current.GetSkin(name);
        }
    }
}
