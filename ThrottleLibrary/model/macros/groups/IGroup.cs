using System.Collections.Generic;
using System.Xml;
using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros.groups
{
    /// <summary>
    /// An element that makes other elements beside itself, in its parent, and takes no place of
    /// its own. Reload makes them anew from their source, keeping those a subclass takes back out
    /// of the pool by their HashCode.
    /// </summary>
    public abstract class IGroup : IMacro, Reloadable
    {
        protected List<RootObject> Derivates = new List<RootObject>();

        public IGroup(XmlNode node, PageContainerWrapper GlobalContainer)
            : base(node, GlobalContainer)
        {
            RowSpan = 0;
            ColSpan = 0;
            ClickTransparent = true;
            visible = false;
        }

        public abstract void CreateDerivates(Dictionary<string, RootObject> Pool);

        public override void Init(ListenerPool lp)
        {
            base.Init(lp);
            visible = false;
            CreateDerivates(new Dictionary<string, RootObject>());
            if (Parent != null)
                Parent.Insert(Parent.IndexOf(this) + 1, new List<RootObject>(Derivates));
        }

        /// <summary>
        /// Runs on the window's thread, whatever thread asks for it.
        /// </summary>
        public void Reload()
        {
            GlobalContainer.Invoke(new PageContainerWrapper.VoidDelegate(pReload));
        }

        private void pReload()
        {
            Dictionary<string, RootObject> pool = new Dictionary<string, RootObject>();
            List<RootObject> old = new List<RootObject>(Derivates);
            foreach (RootObject ro in old)
            {
                IMacro m = ro as IMacro;
                if (m != null && m.HashCode != null && !pool.ContainsKey(m.HashCode))
                    pool[m.HashCode] = ro;
            }
            Derivates.Clear();
            CreateDerivates(pool);
            foreach (RootObject ro in old)
            {
                if (Derivates.Contains(ro)) continue;
                if (ro.Parent != null) ro.Parent.Remove(ro);
                ro.Dispose();
            }
            if (Parent != null)
            {
                int at = Parent.IndexOf(this) + 1;
                foreach (RootObject ro in Derivates)
                    Parent.Insert(at++, ro);
            }
        }
    }
}
