// Stand-in for Microsoft.WindowsMobile.PocketOutlook.PimItem: an item of the PIM file, an element
// whose attributes are its properties (dates as local times such as 2026-12-16T10:00, flags as
// true/false, enumerations by name), whose <recipient name/> children are its recipients.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public abstract class PimItem
    {
        internal XmlElement element;

        internal PimItem(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// The item of that id in the PIM file, or an empty one when there is none.
        /// </summary>
        internal PimItem(string kind, ItemId id)
        {
            element = PimDatabase.Load().DocumentElement.SelectSingleNode(kind + "[@id='" + id + "']") as XmlElement
                ?? new XmlDocument().CreateElement(kind);
        }

        public ItemId ItemId
        {
            get { return new ItemId(int.Parse(element.GetAttribute("id"))); }
        }

        public PimPropertySet Properties
        {
            get { return new PimPropertySet(); }
        }

        public RecurrencePattern RecurrencePattern
        {
            get { return new RecurrencePattern(); }
        }

        protected string Text(string name)
        {
            return element.GetAttribute(name);
        }

        protected bool Flag(string name)
        {
            return Text(name) == "true";
        }

        protected DateTime Date(string name)
        {
            return Text(name).Length == 0 ? DateTime.MinValue : DateTime.Parse(Text(name), CultureInfo.InvariantCulture);
        }

        protected T Kind<T>(string name)
        {
            return Text(name).Length == 0 ? default(T) : (T)Enum.Parse(typeof(T), Text(name), true);
        }

        /// <summary>
        /// Writes the item back into the PIM file.
        /// </summary>
        public void Update()
        {
            XmlDocument doc = PimDatabase.Load();
            XmlNode old = doc.DocumentElement.SelectSingleNode(element.Name + "[@id='" + element.GetAttribute("id") + "']");
            XmlNode now = doc.ImportNode(element, true);
            if (old != null) doc.DocumentElement.ReplaceChild(now, old);
            else doc.DocumentElement.AppendChild(now);
            // Written beside it and moved over it, so that no reader sees half a file.
            doc.Save(PimDatabase.FilePath + ".new");
            File.Replace(PimDatabase.FilePath + ".new", PimDatabase.FilePath, null);
        }

        /// <summary>
        /// The phone's item card: the item's properties, closed with OK.
        /// </summary>
        public void ShowDialog()
        {
            using (Form card = new Form())
            {
                Label text = new Label();
                text.Dock = DockStyle.Fill;
                foreach (XmlAttribute a in element.Attributes)
                    text.Text += a.Name + ": " + a.Value + "\n";
                card.Text = ToString();
                card.Controls.Add(text);
                card.Menu = new MainMenu();
                card.Menu.MenuItems.Add("OK", delegate { card.Close(); });
                card.ShowDialog();
            }
        }

        public override string ToString()
        {
            return Text("subject");
        }
    }

    public class PimPropertySet
    {
    }

    public class RecurrencePattern
    {
    }

    public class Recipient
    {
        private string name;

        internal Recipient(string name)
        {
            this.name = name;
        }

        public string Name { get { return name; } }
    }

    public class RecipientCollection : List<Recipient>
    {
    }

    public enum Sensitivity { Normal, Personal, Private, Confidential }
    public enum BusyStatus { Free, Tentative, Busy, OutOfOffice }
    public enum MeetingStatus { NotMeeting, Meeting, MeetingReceived, MeetingCanceled }
    public enum Importance { Low, Normal, High }
}
