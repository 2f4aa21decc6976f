// Stand-in for Microsoft.WindowsMobile.PocketOutlook.OutlookSession: a session on the PIM file,
// read when the session opens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class OutlookSession : IDisposable
    {
        private XmlDocument doc = PimDatabase.Load();

        public ContactFolder Contacts
        {
            get { return new ContactFolder(doc); }
        }

        public AppointmentFolder Appointments
        {
            get { return new AppointmentFolder(doc); }
        }

        public void Dispose()
        {
        }
    }

    public class ContactFolder
    {
        private XmlDocument doc;

        internal ContactFolder(XmlDocument doc)
        {
            this.doc = doc;
        }

        public ContactCollection Items
        {
            get
            {
                ContactCollection items = new ContactCollection();
                foreach (XmlElement e in doc.DocumentElement.SelectNodes("contact"))
                    items.Add(new Contact(e));
                return items;
            }
        }
    }

    public class ContactCollection : List<Contact>
    {
    }
}
