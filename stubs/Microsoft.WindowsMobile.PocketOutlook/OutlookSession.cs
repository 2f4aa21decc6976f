// Stand-in for Microsoft.WindowsMobile.PocketOutlook.OutlookSession: a session on the PIM file,
// which each of its folders reads when asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class OutlookSession : IDisposable
    {
        /// <summary>
        /// The PIM file as it is now: each folder reads it when asked for.
        /// </summary>
        private XmlDocument doc
        {
            get { return PimDatabase.Load(); }
        }

        public ContactFolder Contacts
        {
            get { return new ContactFolder(doc); }
        }

        public AppointmentFolder Appointments
        {
            get { return new AppointmentFolder(doc); }
        }

        public TaskFolder Tasks
        {
            get { return new TaskFolder(doc); }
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
            get { return PimDatabase.Items<ContactCollection, Contact>(doc, "contact", e => new Contact(e)); }
        }
    }

    public class ContactCollection : List<Contact>
    {
    }
}
