// Stand-in for Microsoft.WindowsMobile.PocketOutlook.Task: a <task/> element of the PIM file (see
// PimItem), with id, subject, complete, startdate, duedate, datecompleted, importance, body,
// categories and the reminder attributes named as its properties in lower case.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Task : PimItem
    {
        internal Task(XmlElement element) : base(element) { }

        public Task(ItemId id) : base("task", id) { }

        public bool Complete
        {
            get { return Flag("complete"); }
            set
            {
                element.SetAttribute("complete", value ? "true" : "false");
                element.SetAttribute("datecompleted", value ? DateTime.Now.ToString("s") : "");
            }
        }

        /// <summary>
        /// In this stub these properties have only getters; the Pocket Outlook Task also lets
        /// Subject, Body, StartDate, DueDate and the others be set.
        /// </summary>
        public string Subject { get { return Text("subject"); } }
        public string Body { get { return Text("body"); } }
        public string Categories { get { return Text("categories"); } }
        public DateTime StartDate { get { return Date("startdate"); } }
        public DateTime DueDate { get { return Date("duedate"); } }
        public DateTime DateCompleted { get { return Date("datecompleted"); } }
        public Importance Importance { get { return Text("importance").Length == 0 ? Importance.Normal : Kind<Importance>("importance"); } }
        public Sensitivity Sensitivity { get { return Kind<Sensitivity>("sensitivity"); } }
        public bool IsRecurring { get { return Flag("isrecurring"); } }
        public bool TeamTask { get { return Flag("teamtask"); } }
        public bool ReminderSet { get { return Flag("reminderset"); } }
        public bool ReminderDialog { get { return Flag("reminderdialog"); } }
        public bool ReminderLed { get { return Flag("reminderled"); } }
        public bool ReminderRepeat { get { return Flag("reminderrepeat"); } }
        public bool ReminderSound { get { return Flag("remindersound"); } }
        public bool ReminderVibrate { get { return Flag("remindervibrate"); } }
        public string ReminderSoundFile { get { return Text("remindersoundfile"); } }
        public DateTime ReminderTime { get { return Date("remindertime"); } }
    }

    public class TaskFolder
    {
        private XmlDocument doc;

        internal TaskFolder(XmlDocument doc)
        {
            this.doc = doc;
        }

        public TaskCollection Items
        {
            get { return PimDatabase.Items<TaskCollection, Task>(doc, "task", e => new Task(e)); }
        }
    }

    public class TaskCollection : List<Task>
    {
        /// <summary>
        /// The tasks that meet the restriction (see Restriction).
        /// </summary>
        public TaskCollection Restrict(string restriction)
        {
            return Restriction.Filter<TaskCollection, Task>(this, restriction);
        }
    }
}
