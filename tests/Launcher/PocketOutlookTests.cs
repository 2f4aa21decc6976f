/*
 * Writes its own pim.xml under Root with two appointments and two tasks. It then opens a theme of
 * five TLPlugins plugins: Month, Week and DayNames calendars, a task list, and an appointment list
 * restricted by start date. Tests read cells by Value path, pumping first until the plugins have
 * loaded, and drive the plugins through :Plugin actions. RowOf turns a date into a month-view row,
 * counting from the first day of the week that holds the first of the month.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ThrottleLibrary.Util;
using Xunit;
using Action = ThrottleLibrary.Componentes.Events.Action;

namespace Tests.Launcher
{
    /// <summary>
    /// The Pocket Outlook plugins in the launcher, on a PIM file of the test's own.
    /// </summary>
    public class PocketOutlookTests : DeviceTest, IDisposable
    {
        Form form;
        /// <summary>
        /// Captured once per instance, so every date written and checked comes from the same day.
        /// </summary>
        DateTime today = DateTime.Today;

        public PocketOutlookTests()
        {
            // Appointment 202 lies 60 days back, before the restriction below, and task 302 is
            // already complete.
            File.WriteAllText(Pim, "<pim>"
                + "<appointment id=\"201\" subject=\"Dentist\" start=\"" + today.AddHours(10).ToString("s") + "\" end=\"" + today.AddHours(11).ToString("s") + "\" />"
                + "<appointment id=\"202\" subject=\"Old\" start=\"" + today.AddDays(-60).ToString("s") + "\" />"
                + "<task id=\"301\" subject=\"Buy milk\" /><task id=\"302\" subject=\"Call the bank\" complete=\"true\" />"
                + "</pim>");
            // Every element shares this path, and each plugin picks its view through its type
            // param.
            string plugin = "path=\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins/TLPlugins/TLPlugins.dll") + "\"";
            string theme = Path.Combine(Root, "Organizer");
            Directory.CreateDirectory(theme);
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Organizer\"><page name=\"P\" layout=\"Cols\" cols=\"1\">"
                + "<plugin name=\"Month\" " + plugin + " class=\"TLPlugins.Calendar\"><param name=\"type\" value=\"Month\" /></plugin>"
                + "<plugin name=\"Week\" " + plugin + " class=\"TLPlugins.Calendar\"><param name=\"type\" value=\"Week\" /></plugin>"
                + "<plugin name=\"DayNames\" " + plugin + " class=\"TLPlugins.Calendar\"><param name=\"type\" value=\"DayNames\" /></plugin>"
                + "<plugin name=\"Tasks\" " + plugin + " class=\"TLPlugins.TasksAppointments\"><param name=\"type\" value=\"Tasks\" /></plugin>"
                + "<plugin name=\"Soon\" " + plugin + " class=\"TLPlugins.TasksAppointments\"><param name=\"type\" value=\"Appointments\" /><param name=\"maxitems\" value=\"5\" />"
                + "<param name=\"restrict\" value=\"[Start] &gt;= &quot;" + today.AddDays(-1).ToShortDateString() + "&quot;\" /></plugin>"
                + "</page></configuration></theme>");
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        string Pim { get { return Path.Combine(Root, "Windows/pim.xml"); } }

        /// <summary>
        /// The row of the month view that shows the day.
        /// </summary>
        int RowOf(DateTime day)
        {
            DateTime first = new DateTime(today.Year, today.Month, 1);
            while (first.DayOfWeek != DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek) first = first.AddDays(-1);
            // Counts days since the grid's first cell. For example, if the month starts on a
            // Wednesday and weeks start on Monday, first falls two days earlier and the 1st is row
            // 2.
            return (int)(day - first).TotalDays;
        }

        [Fact]
        public void TheMonthMarksTodayAndAppointmentDaysAndFollowsTheData()
        {
            int row = RowOf(today), other = RowOf(today.AddDays(1));
            Pump(delegate { return Value("Month." + row + ".HasAppointments") == "True"; });
            Assert.Equal(today.Day.ToString(), Value("Month." + row + ".Day"));
            Assert.Equal("True", Value("Month." + row + ".IsToday"));
            Assert.Equal("True", Value("Month." + row + ".HasAppointments"));
            Assert.Equal("False", Value("Month." + other + ".HasAppointments"));
            // The month view has 42 rows, six weeks of seven days.
            Assert.Equal("42", Value("Month.Count"));

            // An appointment written into the PIM file reaches the views.
            File.WriteAllText(Pim, File.ReadAllText(Pim).Replace("</pim>", "<appointment id=\"203\" subject=\"Cinema\" start=\"" + today.AddDays(1).AddHours(20).ToString("s") + "\" /></pim>"));
            Pump(delegate { return Value("Month." + other + ".HasAppointments") == "True" && Value("Soon.1.Subject") == "Cinema"; });
            Assert.Equal("True", Value("Month." + other + ".HasAppointments"));
            // The new appointment follows Dentist in the list, as row 1.
            Assert.Equal("Cinema", Value("Soon.1.Subject"));
        }

        [Fact]
        public void TheWeekMovesOnMessagesAndDayNamesFollowTheCulture()
        {
            Pump(delegate { return Value("Week.Count") == "7" && Value("DayNames.Count") == "7"; });
            string first = Value("Week.0.Day");
            // The first day name is Monday when the culture's week starts on Monday, and Sunday
            // otherwise.
            Assert.Equal(DateTimeFormatInfo.CurrentInfo.GetDayName(DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek == DayOfWeek.Monday ? DayOfWeek.Monday : DayOfWeek.Sunday), Value("DayNames.0.Name"));
            Assert.True(new Action(":Plugin", "Week:GoToNextWeek()").Run(null));
            // Rebuilds row 0's date from its Year, Month and Day cells and checks it is seven days
            // after the old first day.
            DateTime next = DateTime.Parse(Value("Week.0.Year") + "-" + Value("Week.0.Month") + "-" + Value("Week.0.Day"), CultureInfo.InvariantCulture);
            Assert.Equal(first, next.AddDays(-7).Day.ToString());
            // Next week does not contain today.
            Assert.Equal("False", Value("Week.0.IsToday"));
        }

        [Fact]
        public void AppointmentsAreRestrictedAndTasksToggle()
        {
            Pump(delegate { return Value("Tasks.Count") == "2"; });
            Assert.Equal("2", Value("Tasks.Count")); // with no maxitems, every task
            Assert.Equal("Dentist", Value("Soon.0.Subject"));
            // Only Dentist passes the restriction, since the Old appointment lies 60 days back.
            Assert.Equal("1", Value("Soon.Count"));
            Assert.Equal("Buy milk", Value("Tasks.0.Subject"));
            Assert.Equal("False", Value("Tasks.0.Complete"));
            // The task is addressed by its ItemId cell, and the toggle is written back to the PIM
            // file.
            Assert.True(new Action(":Plugin", "Tasks:ToggleCheck(" + Value("Tasks.0.ItemId") + ")").Run(null));
            Pump(delegate { return Value("Tasks.0.Complete") == "True"; });
            Assert.Equal("True", Value("Tasks.0.Complete"));
            // Only the text before "302" is searched, so the complete="true" found there belongs
            // to task 301, not to the already complete 302.
            Assert.Contains("complete=\"true\"", File.ReadAllText(Pim).Substring(0, File.ReadAllText(Pim).IndexOf("302")));
        }
    }
}
