// Stand-in for Microsoft.WindowsMobile.PocketOutlook.Appointment: an appointment of the PIM file,
// an element <appointment id start/>, start a local date and time such as 2026-12-16T10:00.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Appointment
    {
        private XmlElement element;

        internal Appointment(XmlElement element)
        {
            this.element = element;
        }

        public DateTime Start
        {
            get { return DateTime.Parse(element.GetAttribute("start"), CultureInfo.InvariantCulture); }
        }
    }

    public class AppointmentFolder
    {
        private XmlDocument doc;

        internal AppointmentFolder(XmlDocument doc)
        {
            this.doc = doc;
        }

        public AppointmentCollection Items
        {
            get
            {
                AppointmentCollection items = new AppointmentCollection();
                foreach (XmlElement e in doc.DocumentElement.SelectNodes("appointment"))
                    items.Add(new Appointment(e));
                return items;
            }
        }
    }

    public class AppointmentCollection : List<Appointment>
    {
        /// <summary>
        /// The appointments that meet the restriction (see Restriction).
        /// </summary>
        public AppointmentCollection Restrict(string restriction)
        {
            AppointmentCollection items = new AppointmentCollection();
            foreach (Appointment a in this)
                if (Restriction.Matches(a, restriction))
                    items.Add(a);
            return items;
        }
    }
}
