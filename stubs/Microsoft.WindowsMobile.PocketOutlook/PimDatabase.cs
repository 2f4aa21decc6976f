// Stand-in for the phone's personal-information database behind Pocket Outlook: one XML file,
// Windows\pim.xml under the device root (TL_DEVICE_ROOT), whose elements are the items.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    internal static class PimDatabase
    {
        public static string FilePath
        {
            get { return Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("TL_DEVICE_ROOT") ?? "", "Windows"), "pim.xml"); }
        }

        /// <summary>
        /// The items of one kind (element name) in the file.
        /// </summary>
        public static C Items<C, T>(XmlDocument doc, string kind, Func<XmlElement, T> make) where C : List<T>, new()
        {
            C items = new C();
            foreach (XmlElement e in doc.DocumentElement.SelectNodes(kind))
                items.Add(make(e));
            return items;
        }

        public static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(FilePath))
                doc.Load(FilePath);
            else
                doc.AppendChild(doc.CreateElement("pim"));
            return doc;
        }
    }
}
