using System;
using System.Threading;
using System.Xml;
using ThrottleLibrary.model;

namespace Tests.Model
{
    /// <summary>
    /// Elements and helpers for the model's tests.
    /// </summary>
    public static class M
    {
        public class Box : RootObject
        {
            public Box(int x, int y, int w, int h) { AutoSize = false; Move(x, y); Resize(w, h); }
        }

        public static ThrottleLibrary.model.inst.Panel Container(int x, int y, int w, int h)
        {
            ThrottleLibrary.model.inst.Panel p = new ThrottleLibrary.model.inst.Panel();
            p.AutoSize = false;
            p.Move(x, y);
            p.Resize(w, h);
            return p;
        }

        /// <summary>
        /// A theme of its own configuration element, as the current one.
        /// </summary>
        public static ThrottleLibrary.Util.Config UseConfig(string configuration = "<configuration/>", string vars = null, string path = "/tmp/theme")
        {
            XmlDocument v = new XmlDocument();
            if (vars != null) v.LoadXml(vars);
            return new ThrottleLibrary.Util.Config(Xml(configuration), v, path);
        }

        public static XmlNode Xml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// Ticks the shared animation timer until the condition holds or two seconds pass.
        /// </summary>
        public static void TickUntil(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                ThrottleLibrary.model.physics.Timer.Tick(null, EventArgs.Empty);
                Thread.Sleep(10);
            }
        }

    }
}
