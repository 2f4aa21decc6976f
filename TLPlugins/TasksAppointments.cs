/*
 * Exposes either the device's Outlook appointments or its tasks as rows of key/value strings in
 * the plugin's Store, chosen once by the "type" argument to Init. Init reads the arguments, opens
 * an Outlook session, subscribes to POOM change notifications and fills the store through
 * LoadData, which every later refresh also uses. Change notifications for the chosen item kind and
 * a SetRestriction message both clear the store, reload and commit. Other messages carry a numeric
 * item id, matching the stored "ItemId" value, and either open that item's dialog or flip a task's
 * completion flag.
 */
using System;
using System.Collections.Generic;
using ThrottleLauncher.PluginFrameWork;
using System.Diagnostics;
using Microsoft.WindowsMobile.PocketOutlook;
using OpenNETCF.WindowsCE.POOM;

namespace TLPlugins
{
    /// <summary>
    /// Init must run before any message or change notification arrives, because session, action and
    /// the filter settings are only set there.
    /// </summary>
    public class TasksAppointments : DataSource
    {
        /// <summary>
        /// Which Outlook item kind the plugin lists; parsed case-insensitively from the "type"
        /// argument, so "tasks" and "APPOINTMENTS" both match.
        /// </summary>
        private enum Actions
        {
            Tasks,
            Appointments,
        }

        /// <summary>
        /// Opened in Init, read by LoadData and disposed in the Disposed handler.
        /// </summary>
        OutlookSession session;
        Actions action;
        /// <summary>
        /// Row limit taken from "maxitems"; stays 0 when that argument is absent.
        /// </summary>
        int max;

        /// <summary>
        /// Command names accepted in a message's "parameters" value, matched case-insensitively
        /// against the text before the opening parenthesis.
        /// </summary>
        private enum Messages
        {
            OpenDialog,
            ToggleCheck,
            SetRestriction,
        }

        /// <summary>
        /// A missing or unknown "type", or a non-numeric "maxitems", throws here, since these
        /// parses sit outside any try block.
        /// </summary>
        public override void Init(Dictionary<string, string> arguments)
        {
            Debug.WriteLine("TasksAppointments plugins initializing.");

            this.Disposed += new EventHandler(TasksAppointments_Disposed);
            this.MessageReceived += new RowPlugin.ThrottleMessage(TasksAppointments_MessageReceived);

            // init CF Outlook session
            session = new OutlookSession();

            // set tasks or apointments
            action = (Actions)Enum.Parse(typeof(Actions), arguments["type"], true);

            // if maxitems is set, save it
            if (arguments.ContainsKey("maxitems"))
            {
                max = int.Parse(arguments["maxitems"]);
            }

            // if restrict is set, save it
            if (arguments.ContainsKey("restrict"))
            {
                // The text is passed unchanged to the collection's Restrict call in LoadData and
                // stays in force for every later reload until a SetRestriction message replaces
                // it.
                restrict = arguments["restrict"];
                Debug.WriteLine("Restrict: " + restrict);
            }

            // A supplied pattern replaces the default for every date field written to the store.
            if (arguments.ContainsKey("dateformat"))
            {
                dateformat = arguments["dateformat"];
            }

            // catch any changes to appointments or meetings or tasks
            POOMHelper.OutlookItemChanged += new OutlookItemChangeDelegate(POOMHelper_OutlookItemChanged);

            // load data
            LoadData();
            // Commit follows the initial load, as it does on the other reload paths.
            Store.Commit();
        }

        /// <summary>
        /// Rebuilds only when the changed item is of the listed kind, so a task change does not
        /// reload an appointment list or the reverse; the item and database ids in the notification
        /// are not used.
        /// </summary>
        void POOMHelper_OutlookItemChanged(PIMNotificationMessage notification, PIMItemType itemType, int itemOID, int databaseOID)
        {
            if ((
                itemType == PIMItemType.Calendar && action == Actions.Appointments
                ) || (
                itemType == PIMItemType.Task && action == Actions.Tasks
                )) 
            {
                // reprocess data
                Store.Clear();
                // Clearing first matters because LoadData only sets rows from 0 upward; without
                // it, rows beyond the new count left from a longer earlier list would remain.
                LoadData();
                Store.Commit();
            }            
        }

        /// <summary>
        /// Messages have the form Name(argument), e.g. "ToggleCheck(42)": dropping the last
        /// character gives "ToggleCheck(42", and splitting on '(' yields "ToggleCheck" and "42". A
        /// message with no '(' leaves one element, so reading the argument throws
        /// IndexOutOfRangeException, and an unknown name makes Enum.Parse throw ArgumentException.
        /// </summary>
        void TasksAppointments_MessageReceived(Dictionary<string, string> arguments)
        {

            string pms = arguments["parameters"];
            string pm = pms.Substring(0, pms.Length - 1);
            string[] rawmessage = pm.Split('(');

            // get message
            Messages message = (Messages)Enum.Parse(typeof(Messages), rawmessage[0], true);

            // act on message
            switch (message)
            {
                // SetRestriction's argument is restriction text rather than an item id, so it is
                // handled first and returns before the integer parse below, which would throw on
                // such text.
                case Messages.SetRestriction:

                    // set restiction from message paramter
                    restrict = rawmessage[1];
                    Debug.WriteLine("Restrict: " + restrict);

                    // reprocess data
                    Store.Clear();
                    LoadData();
                    Store.Commit();
                    return;

            }

            // create item from passed id
            ItemId itemid = new ItemId(int.Parse(rawmessage[1]));

            // appointments
            switch (action)
            {
                // For appointments only OpenDialog acts; ToggleCheck is accepted but does nothing.
                case Actions.Appointments:

                    switch (message)
                    {
                        case Messages.OpenDialog:
                            new Appointment(itemid).ShowDialog();
                            break;
                    }
                    break;

                case Actions.Tasks:

                    switch (message)
                    {
                        case Messages.OpenDialog:
                            new Task(itemid).ShowDialog();
                            break;

                        case Messages.ToggleCheck:

                            // The task is loaded by id, its Complete flag inverted and written
                            // back with Update before the rows are refreshed.
                            Task task = new Task(itemid);
                            task.Complete = !task.Complete;
                            task.Update();

                            // Rewrites the store rows from the tasks collection so the stored
                            // "Complete" value reflects the change.
                            LoadData();
                            break;
                    }

                    break;

            }
        }


        /// <summary>
        /// null means no restriction, so LoadData lists the whole collection.
        /// </summary>
        private string restrict = null;
        /// <summary>
        /// Default pattern gives two-digit day and month, four-digit year, then 24-hour hours and
        /// minutes.
        /// </summary>
        private string dateformat = "dd/MM/yyyy HH:mm";

        /// <summary>
        /// Releases the Outlook session opened in Init.
        /// </summary>
        void TasksAppointments_Disposed(object sender, EventArgs e)
        {
            session.Dispose();
        }




        /// <summary>
        /// Writes one store row per item, numbered from 0 in collection order, each holding a fixed
        /// set of keys whose values are strings, with date values formatted by dateformat. Any
        /// exception is caught and only logged, so rows written before the failure stay in the
        /// store.
        /// </summary>
        private void LoadData()
        {
            try
            {

                // get new data
                switch (action)
                {

                    #region appointments
                    case Actions.Appointments:

                        // get appointments
                        AppointmentCollection apps = session.Appointments.Items;

                        // if restriction is set, perform a restriction
                        if (restrict != null)
                        {
                            apps = apps.Restrict(restrict);
                        }

                        // loop through N appointments
                        int i = 0;
                        // Example: with maxitems 3, the loop breaks once i reaches 3, leaving rows
                        // 0, 1 and 2.
                        foreach (Appointment app in apps)
                        {

                            // store the infomation for K/V for the UI
                            Store.Set(i, "AllDayEvent", app.AllDayEvent.ToString());
                            Store.Set(i, "Body", app.Body);
                            Store.Set(i, "BusyStatus", app.BusyStatus.ToString());
                            Store.Set(i, "Categories", app.Categories);
                            Store.Set(i, "Duration", app.Duration.ToString());
                            Store.Set(i, "End", app.End.ToString(dateformat));
                            Store.Set(i, "IsRecurring", app.IsRecurring.ToString());
                            Store.Set(i, "ItemId", app.ItemId.ToString()); // don't set this as useable to the user
                            Store.Set(i, "Location", app.Location);
                            Store.Set(i, "MeetingStatus", app.MeetingStatus.ToString());
                            Store.Set(i, "Properties", app.Properties.ToString());
                            // Only the first recipient's name is stored; an appointment with no
                            // recipients gets no "Recipients" key at all rather than an empty
                            // value.
                            if (app.Recipients.Count > 0)
                                Store.Set(i, "Recipients", app.Recipients[0].Name);
                            Store.Set(i, "RecurrencePattern", app.RecurrencePattern.ToString());
                            Store.Set(i, "ReminderDialog", app.ReminderDialog.ToString());
                            Store.Set(i, "ReminderLed", app.ReminderLed.ToString());
                            Store.Set(i, "ReminderMinutesBeforeStart", app.ReminderMinutesBeforeStart.ToString());
                            Store.Set(i, "ReminderRepeat", app.ReminderRepeat.ToString());
                            Store.Set(i, "ReminderSet", app.ReminderSet.ToString());
                            Store.Set(i, "ReminderSound", app.ReminderSound.ToString());
                            Store.Set(i, "ReminderSoundFile", app.ReminderSoundFile);
                            Store.Set(i, "ReminderVibrate", app.ReminderVibrate.ToString());
                            Store.Set(i, "Sensitivity", app.Sensitivity.ToString());
                            Store.Set(i, "Start", app.Start.ToString(dateformat));
                            Store.Set(i, "Subject", app.Subject);
                            Store.Set(i, "ToString", app.ToString());

                            // i counts the rows stored so far and is also the index of the next
                            // row.
                            i++;
                            // With no "maxitems" argument, max stays 0 and every item is stored.
                            if (max > 0 && i >= max)
                                break;

                        }
                        break;
                    #endregion

                    #region tasks
                    case Actions.Tasks:
                        TaskCollection tasks = session.Tasks.Items;

                        // if restriction is set, perform a restriction
                        if (restrict != null)
                        {
                            tasks = tasks.Restrict(restrict);
                        }

                        // loop through N tasks
                        int ti = 0;
                        // Tasks fill rows the same way as appointments, with their own counter ti
                        // and the task-specific keys.
                        foreach (Task task in tasks)
                        {
                            // store the infomation for K/V for the UI
                            Store.Set(ti, "Body", task.Body);
                            Store.Set(ti, "Categories", task.Categories);
                            Store.Set(ti, "Complete", task.Complete.ToString());
                            Store.Set(ti, "DateCompleted", task.DateCompleted.ToString(dateformat));
                            Store.Set(ti, "DueDate", task.DueDate.ToString(dateformat));
                            Store.Set(ti, "Importance", task.Importance.ToString());
                            Store.Set(ti, "IsRecurring", task.IsRecurring.ToString());
                            Store.Set(ti, "ItemId", task.ItemId.ToString()); // don't set this as useable to the user
                            Store.Set(ti, "Properties", task.Properties.ToString());
                            Store.Set(ti, "RecurrencePattern", task.RecurrencePattern.ToString());
                            Store.Set(ti, "ReminderDialog", task.ReminderDialog.ToString());
                            Store.Set(ti, "ReminderLed", task.ReminderLed.ToString());
                            Store.Set(ti, "ReminderRepeat", task.ReminderRepeat.ToString());
                            Store.Set(ti, "ReminderSet", task.ReminderSet.ToString());
                            Store.Set(ti, "ReminderSound", task.ReminderSound.ToString());
                            Store.Set(ti, "ReminderSoundFile", task.ReminderSoundFile);
                            Store.Set(ti, "ReminderTime", task.ReminderTime.ToString(dateformat));
                            Store.Set(ti, "ReminderVibrate", task.ReminderVibrate.ToString());
                            Store.Set(ti, "Sensitivity", task.Sensitivity.ToString());
                            Store.Set(ti, "StartDate", task.StartDate.ToString(dateformat));
                            Store.Set(ti, "Subject", task.Subject);
                            Store.Set(ti, "TeamTask", task.TeamTask.ToString());
                            Store.Set(ti, "ToString", task.ToString());

                            ti++;
                            // With no "maxitems" argument, max stays 0 and every task is stored.
                            if (max > 0 && ti >= max)
                                break;

                        }
                        break;
                    #endregion

                }
            }

            catch (Exception err)
            {
                // Logged the same way for both item kinds, though the text names appointments.
                Debug.WriteLine("Error getting appointments" + err);
            }
        }
    }
}
