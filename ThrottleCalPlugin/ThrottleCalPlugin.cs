/*
 * Draws a month calendar for a launcher row, marks days that have appointments and today, and lets
 * the user change month or year by dragging and open a day by tapping it. OnPaint renders into a
 * back buffer through CalendarForDate, which finds the grid's first cell, stores the row geometry
 * used for hit-testing and gets appointment days from GetDateInfo. DateInfo reads appointments on
 * a background thread from the one static Outlook session and raises Loaded, and di_Loaded
 * repaints only if that grid is still shown. The mouse handlers share mousedown, drag and dragged:
 * MouseDown resets them, MouseMove switches month or year, and MouseUp opens a day only on a tap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ThrottleLauncher.PluginFrameWork;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using ThrottleLibrary.Util.Images;
using ThrottleLibrary.Util;

namespace ThrottleCalPlugin
{
    public class ThrottleCalPlugin : RowPlugin
    {

        #region Variables and constructor

        /// <summary>
        /// Shared by every instance and by the DateInfo loader threads; GetOL creates it on first
        /// use, on whichever thread calls first.
        /// </summary>
        private static OutlookSession ol = null;
        private Point mousedown = Point.Empty;
        /// <summary>
        /// Set once the pointer has moved more than 12 pixels from the press point; MouseUp then
        /// treats the release as a drag, clears it and opens nothing.
        /// </summary>
        public bool drag = false;
        /// <summary>
        /// True once this press has changed the month or year, so a long drag changes it only once.
        /// </summary>
        public bool dragged = false;
        /// <summary>
        /// Program started on a tap; the "app" argument of Init replaces it.
        /// </summary>
        public String launch = "poutlook";

        /// <summary>
        /// Holds which days have appointments in the 42 days from one grid start date, filled
        /// asynchronously by Load.
        /// </summary>
        public class DateInfo
        {
            public delegate void LoadingEnded(DateInfo sender);
            /// <summary>
            /// Keys are ToFileTimeUtc of a DateTime built from year, month and day, the same way
            /// CalendarForDate builds its grid days, so both sides produce equal keys for a day.
            /// </summary>
            private Dictionary<long, DateTime> appointments = new Dictionary<long, DateTime>();
            public Dictionary<long, DateTime> Appointments { get { return appointments; } }

            private DateTime date;
            public DateTime Date { get { return date; } }

            public event LoadingEnded Loaded;

            private Thread th = null;
            public DateInfo(DateTime date)
            {
                this.date = date;
            }

            /// <summary>
            /// Starts a loader thread only when none is running; a call made during a load is
            /// ignored.
            /// </summary>
            public void Load()
            {
                if (th == null)
                {
                    th = new Thread(load);
                    th.Start();
                }
            }

            /// <summary>
            /// Builds a fresh dictionary and assigns it in one step, so a paint on the UI thread
            /// sees either the old or the new set, never a half-filled one; on an exception the old
            /// set stays and Loaded is not raised.
            /// </summary>
            private void load()
            {
                Dictionary<long, DateTime> Appointments = new Dictionary<long,DateTime>();
                try
                {
                    List<Appointment> dates;
                    long timeday;
                    DateTime st;
                    // Locks on the collection GetOL returns, so loader threads query Outlook one
                    // at a time.
                    lock (GetOL())
                    {
                        // 42 days is six weeks, the most day rows CalendarForDate draws: a 31-day
                        // month with six lead-in days needs ceil(37/7) = 6 rows.
                        dates = GetDateRangeInfo(date, new DateTime(date.Ticks).AddDays(42));
                        foreach (Appointment a in dates)
                        {
                            st = a.Start;
                            // Drops the time of day: a 14:30 appointment and a 09:00 one on the
                            // same day give the same key.
                            timeday = new DateTime(st.Year, st.Month, st.Day).ToFileTimeUtc();
                            // Only the first start seen per day is kept, since drawing checks only
                            // whether a key exists.
                            if (!Appointments.ContainsKey(timeday)) Appointments[timeday] = st;
                        }
                    }
                    this.appointments = Appointments;
                    // Raised on the loader thread, so handlers must marshal to the UI thread
                    // before touching the control.
                    if (Loaded != null) Loaded(this);

                }
                catch (Exception e)
                {
                    Debug.WriteLine("Calendar Exception: " + e);
                }
                // Cleared on success and failure alike, so the next Load or Update can start a new
                // thread.
                th = null;
            }

            public void Update()
            {
                Load();
            }

            /// <summary>
            /// Filters the collection with Restrict, using culture-formatted short date strings for
            /// both bounds; any exception is logged and an empty or partial list is returned.
            /// </summary>
            private List<Appointment> GetDateRangeInfo(DateTime dstart,DateTime dend)
            {
                List<Appointment> ret = new List<Appointment>();
                try
                {
                    String strStart = dstart.ToShortDateString();
                    String strEnd = dend.ToShortDateString();

                    String strFilters = "[Start] >= \"" + strStart + "\" AND [Start] <= \"" + strEnd + "\"";
                    AppointmentCollection Calendar = GetOL().Restrict(strFilters);
                    foreach (Microsoft.WindowsMobile.PocketOutlook.Appointment appt in Calendar)
                        ret.Add(appt);
                }
                catch (Exception e)
                {
                    Debug.WriteLine("" + e);
                }
                return ret;
            }

        }

        /// <summary>
        /// Holds one DateInfo per grid start date requested; the shown code adds entries and never
        /// removes them.
        /// </summary>
        public List<DateInfo> DateInfoStack = new List<DateInfo>();

        /// <summary>
        /// Returns the appointment items of the shared session, creating the session on first call.
        /// </summary>
        private static AppointmentCollection GetOL()
        {
            if (ol == null) ol = new Microsoft.WindowsMobile.PocketOutlook.OutlookSession();
            return ol.Appointments.Items;
        }

        // Display data
        Color lineColor = Color.White;
        Color daysColor = Color.White;
        Color todayColor = Color.Green;
        Color titleColor = Color.White;
        Color appointmentColor = Color.Red;

        private ThrottleImage Background = null;

        // Cached values
        private Bitmap backbuffer = null;

        // Calculated velues
        DateTime currentDate = DateTime.Now;
        DateTime startDate = DateTime.Now;
        /// <summary>
        /// Margins around the grid in pixels; extratop is the height of the title band above it.
        /// </summary>
        int marginx = 10, marginy = 10, extratop = 12;
        // Where the last paint drew the day rows, for hit-testing taps.
        float daysTop, daysHeight;
        /// <summary>
        /// Number of day rows the last paint drew, bounding which day offsets count as a hit.
        /// </summary>
        int daysRows;

        private IContainer components = null;

        /// <summary>
        /// Doubles the margins and title band on screens wider than 320 pixels, so the layout
        /// scales on high-resolution screens.
        /// </summary>
        public ThrottleCalPlugin()
        {
            // Used for high dpi resolution phones like vogue
            int zoomfactor = (Screen.PrimaryScreen.WorkingArea.Width > 320) ? 2 : 1;
            marginx *= zoomfactor;
            marginy *= zoomfactor;
            extratop *= zoomfactor;

            InitializeComponent();

            MouseMove += new MouseEventHandler(ThrottleCalPlugin_MouseMove);
            ShowEvent += new VisibilityChangeEvent(ThrottleCalPlugin_ShowEvent);
            HideEvent += new VisibilityChangeEvent(ThrottleCalPlugin_HideEvent);
            MouseDown += new MouseEventHandler(ThrottleCalPlugin_MouseDown);
            MouseUp += new MouseEventHandler(ThrottleCalPlugin_MouseUp);
        }

        private int GetRelativeDayNumberForPoint(Point e)
        {
            // Integer division before the float cast: with Width 240 and marginx 10, 220/7 gives
            // 31, not 31.43, so hit-testing uses whole-pixel cells, as drawn. Rows are those the
            // last paint drew.
            float daywidth = (this.Width - 2 * marginx) / 7;
            float dayheight = daysHeight;
            int daynumberx = (int)((e.X - marginx) / daywidth);
            int daynumbery = (int)Math.Floor((e.Y - marginy - daysTop) / dayheight);
            // Above the day rows, the weekday-name header maps to negative numbers. The first day
            // row maps to 0..6, and each number is an offset from startDate.
            return daynumbery * 7 + daynumberx;
        }

        void ThrottleCalPlugin_MouseUp(object sender, MouseEventArgs e)
        {
            // Checked again here because MouseMove may not have been raised between press and
            // release.
            if (((Math.Abs(e.X - mousedown.X) > 12) || (Math.Abs(e.Y - mousedown.Y) > 12))) // Lift mouse down
            {
                drag = true;
            }
            if (drag)
            {
                drag = false;
                return;
            }
            int d = GetRelativeDayNumberForPoint(new Point(e.X, e.Y));
            // Only taps whose press and release fall on the same day cell of a drawn row open the
            // calendar.
            if ((d >= 0) && (d < daysRows * 7) && (d == GetRelativeDayNumberForPoint(mousedown)))
            {
                Debug.WriteLine("EXEC: "+launch+" calendar -d" + startDate.AddDays(d).ToString("yyyyMMdd") + " -vd");
                // The argument is "calendar -d", the tapped day as eight digits in yyyyMMdd form,
                // then " -vd".
                Process.Start(launch, "calendar -d" + startDate.AddDays(d).ToString("yyyyMMdd") + " -vd");
            }
        }

        void ThrottleCalPlugin_MouseDown(object sender, MouseEventArgs e)
        {
            drag = false;
            dragged = false;
            // Starts a new press: both flags reset and the press point becomes the origin for drag
            // distances and the day compared on release.
            mousedown = new Point(e.X, e.Y);
        }

        /// <summary>
        /// Frees the back buffer while hidden; OnPaint creates a new one on the next paint.
        /// </summary>
        private void ThrottleCalPlugin_HideEvent()
        {
            if (backbuffer != null)
            {
                backbuffer.Dispose();
                backbuffer = null;
            }
        }

        private void ThrottleCalPlugin_ShowEvent()
        {
        }

        void ThrottleCalPlugin_MouseMove(object sender, MouseEventArgs e)
        {
            // Only one month or year change is allowed per press, and only with the button down.
            // MouseDown resets this flag.
            if (dragged || e.Button == MouseButtons.None) return;

            if ((Math.Abs(e.X - mousedown.X) > 12) || (Math.Abs(e.Y - mousedown.Y) > 12)) // lift mouse down
            {
                drag = true;
            }

            // Dragging left gives +1 and moves to the next month; dragging right gives -1.
            int direction = -Math.Sign(e.X - mousedown.X);
            // Horizontal is tested first: with Width 240 a move of more than 144 pixels across
            // changes the month, even if the vertical move is larger.
            if (Math.Abs(e.X - mousedown.X) > this.Width * 0.6)
            {
                dragged = true;
                mousedown = Point.Empty;
                currentDate = currentDate.AddMonths(direction);
                this.Refresh();
            }
            else if (Math.Abs(e.Y - mousedown.Y) > this.Height * 0.6)
            {
                direction = -Math.Sign(e.Y - mousedown.Y);
                dragged = true;
                mousedown = Point.Empty;
                currentDate = currentDate.AddYears(direction);
                this.Refresh();
            }
        }

        /// <summary>
        /// Parses "r,g,b" in decimal, so "255,0,0" gives red; fewer than three parts or non-numeric
        /// text throws.
        /// </summary>
        public static Color getColorFromString(string s)
        {
            String[] x = s.Split(',');
            int r = int.Parse(x[0]);
            int g = int.Parse(x[1]);
            int b = int.Parse(x[2]);
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Each key is optional; a missing key keeps the default set in the field declarations.
        /// </summary>
        public override void Init(Dictionary<string, string> arguments)
        {
            base.Init(arguments);
            if (arguments.ContainsKey("app")) // Item opened with the press
            {
                launch = arguments["app"];
            }

            if (arguments.ContainsKey("LineColor"))
            {
                lineColor = getColorFromString(arguments["LineColor"]);
            }

            if (arguments.ContainsKey("DaysColor"))
            {
                daysColor = getColorFromString(arguments["DaysColor"]);
            }

            if (arguments.ContainsKey("TodayColor"))
            {
                todayColor = getColorFromString(arguments["TodayColor"]);
            }

            if (arguments.ContainsKey("TitleColor"))
            {
                titleColor = getColorFromString(arguments["TitleColor"]);
            }

            if (arguments.ContainsKey("AppointmentColor"))
            {
                appointmentColor = getColorFromString(arguments["AppointmentColor"]);
            }

            if (arguments.ContainsKey("Background"))
            {
                Background = ImageFactory.GetInstanceUnwrapped(arguments["Background"]);
            }
        }


        /// <summary>
        /// Left empty so no default background is painted; OnPaint covers the whole control from
        /// the back buffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Searches by exact start date, keeping the last match. A new entry is subscribed before
        /// Load so its Loaded cannot be missed, and an existing one is reloaded each time it is
        /// requested.
        /// </summary>
        public DateInfo GetDateInfo(DateTime date)
        {
            DateInfo di = null;
            foreach (DateInfo d in DateInfoStack)
            {
                if (d.Date == date) di = d;
            }
            if (di == null)
            {
                di = new DateInfo(date);
                di.Loaded += new DateInfo.LoadingEnded(di_Loaded);
                di.Load();
                DateInfoStack.Add(di);
            }else
            {
                di.Update();
            }
            return di;

        }

        /// <summary>
        /// Draws the title, weekday header, grid lines and day numbers for the month of currentDate
        /// into g, and returns the date of the grid's first cell.
        /// </summary>
        private DateTime CalendarForDate(Graphics g, DateTime currentDate)
        {
            DateTime start;
            DateTime now = new DateTime(currentDate.Year, currentDate.Month, 1, 0, 0, 0);
            int counter = 0;
            while (now.DayOfWeek != DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek && counter++ < 10) now = now.AddDays(-1);
            // counter is the number of days stepped back from the 1st, e.g. 3 for a month starting
            // on Wednesday with Sunday as first day. rows adds the weekday header row to the week
            // rows: 31 days plus 3 gives ceil(34/7) = 5 week rows, so rows is 6.
            start = now;
            // Known before the appointments load, so that their Loaded can match it.
            startDate = start;

            // Drawing variables
            int rows = (int)Math.Ceiling((DateTime.DaysInMonth(currentDate.Year, currentDate.Month) + counter) / (float)7) + 1;

            int totalw = this.Width - 2 * marginx;
            int totalh = this.Height - 2 * marginy - extratop;


            // Integer division, as in GetRelativeDayNumberForPoint, so drawn cells and tap cells
            // share the same whole-pixel width; the height starts as one sixth, one band per
            // header or week.
            float eachw = totalw / 7;
            float eachh = totalh / 6;

            // Get locale information
            String[] daysNames = DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames;


            // Draw
            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Near;

            String title = DateTimeFormatInfo.CurrentInfo.MonthNames[currentDate.Month - 1];
            // Capitalizes only the first letter of the month name.
            title = title[0].ToString().ToUpper()[0] + title.Substring(1);

            FontFamily family = FontFamily.GenericSansSerif;
            // Only the name is kept, so the family is disposed at once.
            String fontName = family.Name;
            family.Dispose();

            // Fonts, brushes and pens are released after each use.
            using (Font f = new Font(fontName, 13, FontStyle.Bold)) using (SolidBrush b = new SolidBrush(titleColor))
                g.DrawString(title + " - " + currentDate.Year, f, b, new RectangleF(0, 0, Screen.PrimaryScreen.WorkingArea.Width, extratop), sf);

            sf.LineAlignment = StringAlignment.Center;
            // Draw names of the days

            for (int i = 0; i < 7; i++)
            {
                int day = i;
                // AbbreviatedDayNames starts at Sunday; when Monday is the first day each column
                // moves one name forward. For any other first day the columns use Sunday-first
                // order.
                if (DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek == DayOfWeek.Monday)
                {
                    day++;
                    if (day > 6) day = 0;
                }
                using (Font f = new Font(fontName, 12, FontStyle.Bold)) using (SolidBrush b = new SolidBrush(daysColor))
                    g.DrawString("" + daysNames[day].ToUpper()[0], f, b, new RectangleF(marginx + eachw * i, marginy + extratop, eachw, eachh), sf);
            }

            // Draw columns
            for (int i = 1; i < 7; i++)
            {
                int x = (int)(marginx + i * eachw);
                using (Pen pen = new Pen(lineColor))
                    g.DrawLine(pen, x, marginy + extratop, x, totalh + marginy);
            }
            // Draw First row line
            using (Pen pen = new Pen(lineColor))
                g.DrawLine(pen, marginx, (int)(marginy + eachh + extratop), totalw + marginx, (int)(marginy + eachh + extratop));
            // Day rows start below the title band and the weekday header. eachh is then rescaled
            // to eachh*4/(rows-2): with 5 week rows each gets one band, and with 6 rows each gets
            // 4/5 of a band.
            int startdraw = (int)eachh + extratop;
            // Calculate new size for calendar days
            eachh = eachh * 4 / (rows - 2);
            daysTop = startdraw;
            daysHeight = eachh;
            daysRows = rows - 1;

            // Keyed by grid start; on the first paint of a month the set is usually still empty,
            // and the day colors appear when Loaded triggers a repaint.
            Dictionary<long, DateTime> Appointments = GetDateInfo(now).Appointments;
            if (Appointments == null) Appointments = new Dictionary<long, DateTime>();

            // Draw each day
            for (int j = 0; j < rows - 1; j++)
                for (int i = 0; i < 7; i++)
                {
                    // Days of the shown month are bold size 10, lead-in and trailing days regular
                    // size 9; the color lookup uses the same key formula as DateInfo.load.
                    using (Font f = new Font(fontName, now.Month == currentDate.Month ? 10 : 9, now.Month == currentDate.Month ? FontStyle.Bold : FontStyle.Regular))
                    using (SolidBrush b = new SolidBrush(Appointments.ContainsKey(now.ToFileTimeUtc()) ? appointmentColor : daysColor))
                        g.DrawString("" + now.Day,
                            f,
                            b,
                            new RectangleF(marginx + eachw * i, marginy + eachh * j + startdraw, eachw, eachh), sf);
                    // Today is found by comparing short date strings, which ignores time of day.
                    if (now.ToShortDateString() == DateTime.Now.ToShortDateString())
                    {
                        using (Pen pen = new Pen(todayColor))
                            g.DrawRectangle(pen, new Rectangle((int)(marginx + eachw * i), (int)(marginy + eachh * j + startdraw), (int)eachw, (int)eachh));
                    }
                    now = now.AddDays(1);
                }
            sf.Dispose();

            return start;
        }

        /// <summary>
        /// Runs on a loader thread; it repaints through Invoke on the UI thread, and only if the
        /// grid still starts at the loaded date, so a stale load for another month causes no
        /// repaint.
        /// </summary>
        void di_Loaded(DateInfo sender)
        {
            if (startDate == sender.Date) this.Invoke(new VoidDelegate(Refresh));
        }

        private delegate void VoidDelegate();

        /// <summary>
        /// The control is forced to the full screen width; after a width change this paint returns
        /// without drawing at the old size.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Change the buffer
            if (this.Width != Screen.PrimaryScreen.Bounds.Width)
            {
                this.Width = Screen.PrimaryScreen.Bounds.Width;
                return;
            }

            if (backbuffer != null)
            {
                // The previous frame is shown first, so something stays on screen while the new
                // frame is drawn.
                e.Graphics.DrawImage(backbuffer, 0, 0);
            }

            // A new bitmap is made when none exists (after HideEvent) or the width changed.
            if (backbuffer == null || backbuffer.Width != this.Width)
            {
                if (backbuffer != null) backbuffer.Dispose();
                backbuffer = new Bitmap(this.Width, this.Height);
            }

            Graphics g = Graphics.FromImage(backbuffer);

            // Draw background
            PaintBackground(g);

            if (Background != null)
            {
                TLGraphics context = new TLGraphics(g);
                Background.Draw(context, 0, 0, this.Width, this.Height);
                context.Dispose();
            }



            // Draw calendar of the actual date
            startDate = CalendarForDate(g, currentDate);

            // Release temporary data
            g.Dispose();
            // The finished frame is copied to the screen; startDate now matches what was drawn,
            // for hit-testing and di_Loaded.
            e.Graphics.DrawImage(backbuffer, 0, 0);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer method - do not modify
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ThrottleCalPlugin";
            this.Size = new System.Drawing.Size(240, 196);
            this.ResumeLayout(false);
        }

        #endregion
    }

}
