using System;
using System.IO;
using System.Reflection;
using System.Xml;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros
{
    /// <summary>
    /// A widget: the panel of Widgets\name\widget.xml, in the program's folder or the theme's,
    /// as WidgetManager writes it. Its configuration's variables are #@name.var#. Locked, it
    /// takes swipes like any element; unlocked, it leaves them alone.
    /// </summary>
    public class Widget : Panel
    {
        private string widgetName;
        private bool locked = true;
        private bool resizeX = true, resizeY = true;

        public Widget(string name, PageContainerWrapper GlobalContainer)
            : base(Load(name), GlobalContainer)
        {
            widgetName = name;
            Resized += new TLResizedEventHandler(Widget_Resized);
        }

        /// <summary>
        /// On an axis where it may not widen or heighten the group's container, the widget keeps
        /// within the container, and what lies beyond is cut off.
        /// </summary>
        private void Widget_Resized(RootObject sender, TLResizedEventArgs args)
        {
            if (Parent == null) return;
            int w = resizeX || Right <= Parent.Width ? Width : Math.Max(0, Parent.Width - X);
            int h = resizeY || Bottom <= Parent.Height ? Height : Math.Max(0, Parent.Height - Y);
            Clip |= w != Width || h != Height;
            Resize(w, h);
        }

        /// <summary>
        /// The program's widgets folder, ending with a backslash.
        /// </summary>
        public static string WidgetsPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace('/', '\\') + "\\Widgets\\"; }
        }

        private static string File(string name)
        {
            string file = WidgetsPath + name + "\\widget.xml";
            if (!System.IO.File.Exists(file) && Config.Current != null)
                file = Config.Current.path + "\\Widgets\\" + name + "\\widget.xml";
            return file;
        }

        private static XmlNode Load(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(File(name));
            XmlNode configuration = doc.DocumentElement.SelectSingleNode("configuration");
            if (configuration != null && Config.Current != null)
                Config.Current.AddVariables(name, configuration);
            return doc.DocumentElement;
        }

        public bool Locked
        {
            get { return locked; }
        }

        /// <summary>
        /// Whether the widget may widen or heighten the group's container.
        /// </summary>
        public bool ResizeX
        {
            set { resizeX = value; }
        }

        public bool ResizeY
        {
            set { resizeY = value; }
        }

        public override void SetProperty(PROPERTIES property, string value)
        {
            if (property == PROPERTIES.Lock || property == PROPERTIES.MoveLock)
                locked = bool.Parse(value);
            else
                base.SetProperty(property, value);
        }

        public override object GetProperty(PROPERTIES property)
        {
            if (property == PROPERTIES.Lock || property == PROPERTIES.MoveLock)
                return locked;
            return base.GetProperty(property);
        }

        /// <summary>
        /// Forgets what the theme kept of the widget, once no group names it.
        /// </summary>
        public void RemoveInfoFile()
        {
            string info = Config.Current.path + "\\Widgets\\" + widgetName + ".info";
            if (System.IO.File.Exists(info))
                System.IO.File.Delete(info);
        }
    }
}
