using System.Xml;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// One document that owns the copies of theme nodes the macros work on, and the nodes they
    /// make.
    /// </summary>
    public static class DummyXML
    {
        private static XmlDocument doc = new XmlDocument();

        public static XmlNode ImportNode(XmlNode node)
        {
            lock (doc)
                return doc.ImportNode(node, true);
        }

        public static XmlElement CreateElement(string name)
        {
            lock (doc)
                return doc.CreateElement(name);
        }
    }
}
