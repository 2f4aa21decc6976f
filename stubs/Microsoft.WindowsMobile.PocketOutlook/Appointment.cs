// Stand-in for Microsoft.WindowsMobile.PocketOutlook.Appointment: an <appointment/> element of the
// PIM file (see PimItem), with id, subject, start, end, location, body, categories and the
// reminder and status attributes named as its properties in lower case.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Appointment : PimItem
    {
        internal Appointment(XmlElement element) : base(element) { }

        public Appointment(ItemId id) : base("appointment", id) { }

        /// <summary>
        /// In this stub these properties have only getters that read the element's attributes; the
        /// Pocket Outlook Appointment also lets Subject, Start, End, Location, Body and the others
        /// be set.
        /// </summary>
        public DateTime Start { get { return Date("start"); } }
        public DateTime End { get { return Date("end"); } }
        public TimeSpan Duration { get { return End - Start; } }
        public string Subject { get { return Text("subject"); } }
        public string Location { get { return Text("location"); } }
        public string Body { get { return Text("body"); } }
        public string Categories { get { return Text("categories"); } }
        public bool AllDayEvent { get { return Flag("alldayevent"); } }
        public bool IsRecurring { get { return Flag("isrecurring"); } }
        public BusyStatus BusyStatus { get { return Kind<BusyStatus>("busystatus"); } }
        public MeetingStatus MeetingStatus { get { return Kind<MeetingStatus>("meetingstatus"); } }
        public Sensitivity Sensitivity { get { return Kind<Sensitivity>("sensitivity"); } }
        public bool ReminderSet { get { return Flag("reminderset"); } }
        public bool ReminderDialog { get { return Flag("reminderdialog"); } }
        public bool ReminderLed { get { return Flag("reminderled"); } }
        public bool ReminderRepeat { get { return Flag("reminderrepeat"); } }
        public bool ReminderSound { get { return Flag("remindersound"); } }
        public bool ReminderVibrate { get { return Flag("remindervibrate"); } }
        public string ReminderSoundFile { get { return Text("remindersoundfile"); } }
        public int ReminderMinutesBeforeStart { get { return Text("reminderminutesbeforestart").Length == 0 ? 0 : int.Parse(Text("reminderminutesbeforestart")); } }

        public RecipientCollection Recipients
        {
            get
            {
                RecipientCollection recipients = new RecipientCollection();
                foreach (XmlElement r in element.SelectNodes("recipient"))
                    recipients.Add(new Recipient(r.GetAttribute("name")));
                return recipients;
            }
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
            get { return PimDatabase.Items<AppointmentCollection, Appointment>(doc, "appointment", e => new Appointment(e)); }
        }
    }

    public class AppointmentCollection : List<Appointment>
    {
        /// <summary>
        /// The appointments that meet the restriction (see Restriction).
        /// </summary>
        public AppointmentCollection Restrict(string restriction)
        {
            return Restriction.Filter<AppointmentCollection, Appointment>(this, restriction);
        }
    }
}
