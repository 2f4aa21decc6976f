/*
 * Fills a keyed store either with one row per displayed day or with seven localized day names,
 * depending on the "type" argument passed to Init. The month view writes 42 rows and the week view
 * writes 7. The nested DateInfo finds which days in a 42-day window have appointments, using POOM
 * and keying each day by its midnight ToFileTimeUtc value. The renderers look up each cell with
 * the same key. Navigation messages, the day-change listener and POOM calendar item changes all
 * reach DoUpdate, which re-renders from prevRendered and commits the store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;

using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.PocketOutlook;
using OpenNETCF.WindowsCE.POOM;
using ThrottleLauncher.PluginFrameWork;



namespace TLPlugins
{
	public class Calendar : ThrottleLauncher.PluginFrameWork.DataSource
	{
		public class DateInfo
		{
			public Dictionary<long,DateTime> Appointments { get { return appointments; } }

			private Dictionary<long, DateTime> appointments = new Dictionary<long, DateTime>();
			private Dictionary<long, DateTime> birthdays = new Dictionary<long, DateTime>();

			private DateTime date;
			/// <summary>
			/// Calendar passes in its shared session, so the lazy creation in GetOL only runs when
			/// null was passed.
			/// </summary>
			private OutlookSession ol = null;

			public DateTime Date { get { return date; } }

			public DateInfo(DateTime date, OutlookSession ol)
			{
				this.ol = ol;
				this.date = date;
			}

			private OutlookSession GetOL()
			{
				if (ol == null)
				{
					ol = new OutlookSession();
				}

				return ol;
			}

			public void Load()
			{
				Dictionary<long, DateTime> tmpAppointments = new Dictionary<long, DateTime>();

				try
				{					
					// Locking the session object means two loads sharing one session cannot query
					// it at the same time.
					lock (GetOL())
					{
						// The query runs from midnight of date through 23:59 of date plus 42 days,
						// which covers a six-week grid starting at date.
						List<Appointment> list = GetDateRangeInfo(date, new DateTime(date.Ticks).AddDays(42));

						foreach (Appointment app in list)
						{
							DateTime d = app.Start;
							// The key is the appointment's calendar day at midnight, converted
							// with ToFileTimeUtc, and only the first appointment seen for a day is
							// stored. CalendarForDate and CalendarForWeek build the same key from
							// midnight DateTimes.
							long ticks = new DateTime(d.Year, d.Month, d.Day).ToFileTimeUtc();
							if (!tmpAppointments.ContainsKey(ticks)) tmpAppointments[ticks] = d;
						}
					}

					// The new dictionary is swapped in only after it is fully built, so an
					// exception leaves the previous appointments in place.
					appointments = tmpAppointments;

				}
				catch (Exception e)
				{
					Debug.WriteLine("Calendar Exception: " + e);
				}
			}

			public void Update()
			{
				Load();
			}

			private List<Appointment> GetDateRangeInfo(DateTime dstart, DateTime dend)
			{
				List<Appointment> result = new List<Appointment>();

				try
				{
					// The bounds are formatted with the current culture's short date pattern, and
					// the Restrict filter string is built from them.
					string start = dstart.ToShortDateString() + " 00:00";
					string end = dend.ToShortDateString() + " 23:59";

					string criteria = "[Start] >= \"" + start + "\" AND [Start] <= \"" + end + "\"";

					// Any failure while querying is written to debug output, and whatever was
					// collected so far, possibly an empty list, is returned.
					AppointmentCollection appointments = GetOL().Appointments.Items.Restrict(criteria);

					foreach (Appointment app in appointments)
					{
						result.Add(app);
					}
				}
				catch (Exception e)
				{
					Debug.WriteLine("" + e);
				}

				return result;
			}
		}
	
		/// <summary>
		/// The session is shared with every DateInfo that GetDateInfo creates, and
		/// Calendar_Disposed disposes it.
		/// </summary>
		private OutlookSession ol = null;

		private OutlookSession GetOL()
		{
			if (ol == null)
			{
				ol = new OutlookSession();
			}

			return ol;
		}

		private SystemState dateListener;

		private enum Types
		{
			Month,
			Week,
			DayNames
		}

		private enum Messages
		{
			GoToToday,
			GoToNextMonth,
			GoToPreviousMonth,
			GoToNextYear,
			GoToPreviousYear,
			GoToNextWeek,
			GoToPreviousWeek
		}

		private Types type = Types.Month;

		private DateTime prevRendered = DateTime.Now;
	
		public List<DateInfo> DateInfoStack = new List<DateInfo>();

		public override void Init(Dictionary<string, string> arguments)
		{
			// The "type" argument is parsed case-insensitively. A missing key or an unknown value
			// throws here.
			type = (Types)Enum.Parse(typeof(Types), arguments["type"], true);			

			if (type != Types.DayNames)
			{
				Disposed += new EventHandler(Calendar_Disposed);
				MessageReceived += new RowPlugin.ThrottleMessage(Calendar_MessageReceived);

				// The day-change notification triggers a re-render, so IsToday moves to the new
				// date.
				dateListener = new SystemState(SystemProperty.TimeDay, true);
				dateListener.Changed += new ChangeEventHandler(dateListener_Changed);

				if (type == Types.Month)
				{
					CalendarForDate(DateTime.Now);
				}
				else
				{
					CalendarForWeek(DateTime.Now);
				}

				// The private render overloads only set values, so the first render has to be
				// committed here.
				Store.Commit();

				OpenNETCF.WindowsCE.POOM.POOMHelper.OutlookItemChanged += new OutlookItemChangeDelegate(POOMHelper_OutlookItemChanged);
			}
			else
			{
				// DayNames mode registers no handlers, so its rows are written once and never
				// refreshed.
				SetDayNames();
			}
		}

		private void POOMHelper_OutlookItemChanged(PIMNotificationMessage notification, PIMItemType itemType, int itemOID,int databaseOID)
		{
			if (itemType == PIMItemType.Calendar)
			{
				Debug.WriteLine("Calendar item change detected!");
				DoUpdate();
			}
		}

		private void dateListener_Changed(object sender, ChangeEventArgs args)
		{
			DoUpdate();
		}

		private void Calendar_Disposed(object sender, EventArgs e)
		{
			// Unsubscribing with a new delegate instance works because delegates compare equal by
			// target and method.
			Disposed -= new EventHandler(Calendar_Disposed);
			MessageReceived -= new RowPlugin.ThrottleMessage(Calendar_MessageReceived);

			OpenNETCF.WindowsCE.POOM.POOMHelper.OutlookItemChanged -= new OutlookItemChangeDelegate(POOMHelper_OutlookItemChanged);
		
			dateListener.Changed -= new ChangeEventHandler(dateListener_Changed);

			if (ol != null) ol.Dispose();
		}

		private void Calendar_MessageReceived(Dictionary<string, string> arguments)
		{
			string paramsStr = arguments["parameters"];

			Debug.WriteLine("Calendar message received " + paramsStr);

			// Parameters are expected as "Name(...)". For example, "GoToNextMonth()" drops its
			// last character and splits into "GoToNextMonth" and an empty string. Anything inside
			// the parentheses is ignored, and an unknown name throws.
			string action = paramsStr.Substring(0, paramsStr.Length - 1);

			string[] commandAndParams = action.Split(new char[1] { '(' });			

			Messages msgEnum = (Messages)Enum.Parse(typeof(Messages), commandAndParams[0], true);

			DateTime tDate = prevRendered;

			switch (msgEnum)
			{
				case Messages.GoToToday:
					tDate = DateTime.Now;
					break;
				case Messages.GoToNextMonth:
					// AddMonths clamps the day, so January 31 plus one month becomes the last day
					// of February.
					tDate = prevRendered.AddMonths(1);
					break;
				case Messages.GoToNextWeek:
					tDate = prevRendered.AddDays(7);
					break;
				case Messages.GoToNextYear:
					tDate = prevRendered.AddYears(1);
					break;
				case Messages.GoToPreviousMonth:
					tDate = prevRendered.AddMonths(-1);
					break;
				case Messages.GoToPreviousWeek:
					tDate = prevRendered.AddDays(-7);
					break;
				case Messages.GoToPreviousYear:
					tDate = prevRendered.AddYears(-1);
					break;
			}

			// Stored before DoUpdate because DoUpdate renders from prevRendered.
			prevRendered = tDate;


			DoUpdate();
		}

		private void SetDayNames()
		{
			string[] abbrDayNames = DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames;
			string[] shortDayNames = DateTimeFormatInfo.CurrentInfo.ShortestDayNames;
			string[] fullDayNames = DateTimeFormatInfo.CurrentInfo.DayNames;

			// Only a Monday-first culture is shifted, so that row 0 is Monday and row 6 wraps to
			// index 0, Sunday. Any other first day leaves Sunday in row 0.
			for (int c = 0; c < 7; c++)
			{
				int n = c;

				if (DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek == DayOfWeek.Monday)
				{
					n++;
					if (n > 6) n =0;
				}

				Store.Set(c, "Abbreviated", abbrDayNames[n]);
				Store.Set(c, "Shortest", shortDayNames[n]);
				Store.Set(c, "Name", fullDayNames[n]);				
			}
			Store.Commit();
		}

		/// <summary>
		/// For the DayNames type neither case matches, so nothing happens.
		/// </summary>
		public void DoUpdate()
		{
			switch (type)
			{
				case Types.Month:
					CalendarForDate();
					break;
				case Types.Week:
					CalendarForWeek();
					break;
			}
		}

		public void CalendarForWeek()
		{
			CalendarForWeek(prevRendered);
			Store.Commit();
		}

		private void CalendarForWeek(DateTime currentDate)
		{
			prevRendered = currentDate;

			// The time of day is dropped so that the HasAppointments key matches the midnight keys
			// built in DateInfo.
			DateTime DayToDisplay = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0);

			int cnt = 0;
			// Steps back to the culture's first day of week. For example, a Wednesday with Monday
			// first takes two steps. The counter caps the loop at ten steps.
			while (DayToDisplay.DayOfWeek != DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek && cnt++ < 10)
			{
				DayToDisplay = DayToDisplay.AddDays(-1);
			}

			string monthName = DateTimeFormatInfo.CurrentInfo.MonthNames[currentDate.Month - 1];

			monthName = monthName[0].ToString().ToUpper()[0] + monthName.Substring(1);

			// GetDateInfo reloads appointments from POOM on every render, even for a start date it
			// has already seen.
			Dictionary<long,DateTime> apps = GetDateInfo(DayToDisplay).Appointments;

			if (apps == null) 
			{
				apps = new Dictionary<long, DateTime>();
			}

			int index = 0;
			
			for (int rowIndex = 0; rowIndex < 1; rowIndex++)
			{
				for (int dayIndex = 0; dayIndex < 7; dayIndex++)
				{
					Store.Set(index,"Day",DayToDisplay.Day.ToString());
					Store.Set(index,"DayOfWeek",DayToDisplay.DayOfWeek.ToString());
					Store.Set(index, "DayOfYear", DayToDisplay.DayOfYear.ToString());
					Store.Set(index,"Month",DayToDisplay.Month.ToString());
					Store.Set(index,"MonthName",DayToDisplay.ToString("MMMM"));
					Store.Set(index, "Year", DayToDisplay.Year.ToString());
					// IsToday compares the culture-formatted short date strings of the cell and
					// the current date.
					Store.Set(index, "IsToday", (DayToDisplay.ToShortDateString() == DateTime.Now.ToShortDateString()).ToString());
					Store.Set(index, "IsSelectedMonth", (DayToDisplay.Month == currentDate.Month).ToString());
					Store.Set(index, "HasAppointments", apps.ContainsKey(DayToDisplay.ToFileTimeUtc()).ToString());

					DayToDisplay = DayToDisplay.AddDays(1);
					index++;			
				}
			}
		}

		public void CalendarForDate()
		{
			CalendarForDate(prevRendered);
			Store.Commit();
		}

		private void CalendarForDate(DateTime currentDate)
		{
			prevRendered = currentDate;

			// Starting from the 1st and stepping back at most six days to the week start, 6 rows
			// of 7 days always reach past the end of a 31-day month.
			DateTime DayToDisplay = new DateTime(currentDate.Year, currentDate.Month, 1, 0, 0, 0);

			int cnt = 0;
			while (DayToDisplay.DayOfWeek != DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek && cnt++ < 10)
			{
				DayToDisplay = DayToDisplay.AddDays(-1);
			}

			string monthName = DateTimeFormatInfo.CurrentInfo.MonthNames[currentDate.Month - 1];

			monthName = monthName[0].ToString().ToUpper()[0] + monthName.Substring(1);

			Dictionary<long,DateTime> apps = GetDateInfo(DayToDisplay).Appointments;

			if (apps == null) 
			{
				apps = new Dictionary<long, DateTime>();
			}

			int index = 0;
			
			// All 42 cells are written every time, including days from the neighbouring months.
			// IsSelectedMonth tells them apart.
			for (int rowIndex = 0; rowIndex < 6; rowIndex++)
			{
				for (int dayIndex = 0; dayIndex < 7; dayIndex++)
				{
					Store.Set(index,"Day",DayToDisplay.Day.ToString());
					Store.Set(index,"DayOfWeek",DayToDisplay.DayOfWeek.ToString());
					Store.Set(index, "DayOfYear", DayToDisplay.DayOfYear.ToString());
					Store.Set(index,"Month",DayToDisplay.Month.ToString());
					Store.Set(index,"MonthName",DayToDisplay.ToString("MMMM"));
					Store.Set(index, "Year", DayToDisplay.Year.ToString());
					Store.Set(index, "IsToday", (DayToDisplay.ToShortDateString() == DateTime.Now.ToShortDateString()).ToString());
					Store.Set(index, "IsSelectedMonth", (DayToDisplay.Month == currentDate.Month).ToString());
					Store.Set(index, "HasAppointments", apps.ContainsKey(DayToDisplay.ToFileTimeUtc()).ToString());

					DayToDisplay = DayToDisplay.AddDays(1);
					index++;			
				}				
			}
		}

		/// <summary>
		/// Searches the list linearly, and the last DateInfo with an equal Date wins. A match is
		/// reloaded through Update, and a new start date adds an entry, so the list grows by one
		/// for each distinct grid start date.
		/// </summary>
		public DateInfo GetDateInfo(DateTime date)
		{
			DateInfo tdateInfo = null;

			foreach (DateInfo dInfo in DateInfoStack)
			{
				if (dInfo.Date == date)
				{
					tdateInfo = dInfo;
				}
			}

			if (tdateInfo == null)
			{
				tdateInfo = new DateInfo(date, GetOL());

				tdateInfo.Load();

				DateInfoStack.Add(tdateInfo);
			}
			else
			{
				tdateInfo.Update();
			}

			return tdateInfo;
		}
	}
}
