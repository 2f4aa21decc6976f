using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros.plugins
{
    /// <summary>
    /// The plugin element of a theme: the Plugin of its path, class and params. A row plugin's
    /// window stands in the layout where this element is and shows while its page does; otherwise
    /// its last snapshot is painted there. A data source takes no place. Messages reach the plugin
    /// on the window's thread.
    /// </summary>
    public class PluginMacro : IMacro
    {
        private Plugin plugin;
        private Control window;

        public PluginMacro(XmlNode node, PageContainerWrapper GlobalContainer)
            : base(node, GlobalContainer)
        {
            AutoSize = false;
            Paint += new TLPaintEventHandler(PluginMacro_Paint);
            Disposed += new TLEventHandler(PluginMacro_Disposed);
        }

        public override void Init(ListenerPool lp)
        {
            base.Init(lp);
            try
            {
                plugin = new Plugin(Node, GlobalContainer.Handle, GlobalContainer);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Plugin " + Name + " not loaded: " + e.Message);
                return;
            }
            window = plugin.Handle == IntPtr.Zero ? null : Control.FromHandle(plugin.Handle);
            if (window == null)
            {
                RowSpan = 0;
                ColSpan = 0;
                return;
            }
            GlobalContainer.Controls.Add(window);
            int width = Width, height = Height;
            if (width > 0) plugin.Width = width;
            if (height > 0) plugin.Height = height;
            plugin.Init();
            plugin.Resized += delegate(RootObject sender, TLResizedEventArgs args) { Resize(args.New.Width, args.New.Height); };
            Resize(plugin.Width, plugin.Height);
            GlobalContainer.Updated += new EventHandler(GlobalContainer_Updated);
        }

        /// <summary>
        /// Whether this element shows on the page showing.
        /// </summary>
        private bool Showing
        {
            get
            {
                for (RootObject ro = this; ro != null; ro = ro.Parent)
                    if (!ro.Visible) return false;
                return Page != null && Page == GlobalContainer.CurrentPage;
            }
        }

        private void GlobalContainer_Updated(object sender, EventArgs e)
        {
            if (Showing)
            {
                Point p = AbsolutePosition;
                plugin.X = p.X;
                plugin.Y = p.Y;
                if (plugin.Width != Width) plugin.Width = Width;
                if (plugin.Height != Height) plugin.Height = Height;
                plugin.Show();
            }
            else
                plugin.Hide();
        }

        private void PluginMacro_Paint(RootObject sender, TLPaintEventArgs args)
        {
            if (plugin == null || plugin.Shot == null || plugin.Visible) return;
            Rectangle r = Bounds;
            r.Offset(args.OffSet.X, args.OffSet.Y);
            args.G.DrawImage(plugin.Shot, r, 0, 0, plugin.Shot.Width, plugin.Shot.Height, GraphicsUnit.Pixel, null);
        }

        /// <summary>
        /// Hands a message to the plugin on the window's thread.
        /// </summary>
        public void SendMessage(Dictionary<string, string> arguments)
        {
            if (plugin == null) return;
            if (GlobalContainer.InvokeRequired)
                GlobalContainer.Invoke(new PageContainerWrapper.VoidDelegate(delegate { plugin.SendMessage(arguments); }));
            else
                plugin.SendMessage(arguments);
        }

        private void PluginMacro_Disposed(RootObject sender, TLEventArgs args)
        {
            if (plugin == null) return;
            GlobalContainer.Updated -= new EventHandler(GlobalContainer_Updated);
            if (window != null) GlobalContainer.Controls.Remove(window);
            plugin.Dispose();
        }
    }
}
