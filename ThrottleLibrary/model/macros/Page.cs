using System.Xml;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros
{
    /// <summary>
    /// One screen of the theme, from a page element. With autounload="true" its pictures are
    /// freed while another page shows and loaded again when it comes back.
    /// </summary>
    public class Page : Panel
    {
        private bool autoUnload = false;

        public Page(XmlNode node, PageContainerWrapper GlobalContainer)
            : base(node, GlobalContainer)
        {
            autoUnload = node.Attributes["autounload"] != null && Config.Solve(node.Attributes["autounload"].Value).ToLower() == "true";
            AutoSize = false;
        }

        public bool AutoUnload
        {
            get { return autoUnload; }
        }

        /// <summary>
        /// Frees or loads the resources of the page and everything on it.
        /// </summary>
        internal void SetShown(bool shown)
        {
            if (!AutoUnload) return;
            Walk(this, shown);
        }

        private static void Walk(RootObject ro, bool load)
        {
            if (load) ro.LoadResources();
            else ro.FreeResources();
            if (ro is IContainer)
                foreach (RootObject child in ((IContainer)ro).Items.ToArray())
                    Walk(child, load);
        }
    }
}
