// Stand-in for the phone's personal-information database behind Pocket Outlook: one XML file,
// Windows\pim.xml under the device root (TL_DEVICE_ROOT), whose elements are the items.
using System;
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
