/*
 * Builds the launcher's configuration dialog. The constructor creates the input controls, fills
 * them from registry values and GlobalSettings, and arranges them in drop-down panels for the
 * Today plugin, the standalone application, general settings, license and about. General settings
 * go to GlobalSettings as each control changes. The registry-backed values stay in the controls
 * until save() writes them all and then calls GlobalSettings.Save; save() runs from the Save menu
 * item and before a plugin reload. TodayHeight and HideBottom share the bottomBarInHeight field,
 * which keeps the menu bar height from being added or removed twice. Theme pickers keep the full
 * theme path in a control's Name and show only its last folder in Value.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using System.Threading;
using ThrottleControls.Controls;
using ThrottleLibrary;
using System.IO;
using ThrottleLibrary.Util;
using ThrottleLibrary.Conf;

namespace ThrottleConfig {
	/// <summary>
	/// Configuration dialog for the launcher.
	/// </summary>
	public class ThrottleConfigNew : ThrottleControls.TLDialog {

		/// <summary>
		/// Fixed texts shown in the About panel; the version string shown there is typed separately
		/// in CreateAboutConfig.
		/// </summary>
		private const String disclaimer = "This application is licensed for personal use only or in not commercial ROMs. It's provided AS IS and without any waranty.";
		private const String check_link = "Check for updates";
		private const String version = "1.0 RC4";
		private const String author = "by Jordan Vale";
		private const String donate = "Please, consider placing a DONATION.";

		/// <summary>
		/// True when TodayHeight already includes SystemInformation.MenuHeight for a hidden bottom
		/// bar. It is seeded from the registry in LoadTodayInfo, changed by HideBottom_Changed, and
		/// overwritten from a theme in TodayTheme_Changed.
		/// </summary>
		private bool bottomBarInHeight = false;

		private TLAdvancedInput TodayTheme;
        private TLAdvancedInput StandaloneTheme;
        private TLNumber TodayHeight;
        private TLCheckBox HideBottom;
        private TLCheckBox OutsideScroll;
        private TLCheckBox HideTray;

		private TLPath StandaloneBackground;

        private TLCheckBox GSensor;
        private TLCheckBox Haptic;
        private TLNumber Friction;
        private TLNumber Acc;
        private TLNumber GSensSens;
        private TLCheckBox DebugEnabled;
        private TLCheckBox ShowFPS;
        private TLCheckBox UseDirectDraw;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
        private TLCheckBox TrueTypeEnabled;
        /// <summary>
        /// Set once the application editor has been opened. After that, save() also persists the
        /// AppDB instance; otherwise that instance is left untouched.
        /// </summary>
        private bool appdbflag = false;
        /// <summary>
        /// Stays null until CreateLicense runs, which is why checkLicense returns early without it.
        /// </summary>
        private TLLabel licenseInfo;

		/// <summary>
		/// Order matters here: CreateGeneralControls must run first, because every panel builder
		/// adds the control fields it creates. TodayTheme.Changed is hooked only after the controls
		/// were filled from the registry, so that initial load does not reach TodayTheme_Changed
		/// through this subscription. Paddings are divided by the base dialog's Scale; with a Scale
		/// of 2, 10 becomes 5.
		/// </summary>
		public ThrottleConfigNew() {
			Text = "ThrottleConfig";
			MinimizeBox = true;
			MainPanel.PaddingX = (int)(10 / Scale);
			MainPanel.PaddingY = (int)(10 / Scale);

			CreateGeneralControls();
			CreateTodayConfig();
			CreateStandAloneConfig();
            CreateSettings();
            CreateApplicationsConfig();
			CreateLicense();
            CreateAboutConfig();
			TodayTheme.Changed += new EventHandler(TodayTheme_Changed);
			
			// InitializeComponent runs last, so its MinimizeBox = false overrides the true set
			// above. It also attaches the Save and Exit menu.
			InitializeComponent();
		}

		/// <summary>
		/// Creates the controls shared by several panels and hooks their change handlers. It seeds
		/// the general settings from GlobalSettings, then calls LoadTodayInfo and
		/// LoadStandaloneInfo to fill the theme, height and background values from the registry.
		/// </summary>
		void CreateGeneralControls() {
			TodayTheme = new TLAdvancedInput();
			StandaloneTheme = new TLAdvancedInput();

			// Both theme inputs share Theme_Clicked, which tells them apart only through the
			// sender's Name.
			TodayTheme.Clicked += new MouseEventHandler(Theme_Clicked);
			StandaloneTheme.Clicked += new MouseEventHandler(Theme_Clicked);

			TodayHeight = new TLNumber();
			
			HideBottom = new TLCheckBox();
			HideBottom.Changed += new EventHandler(HideBottom_Changed);
			OutsideScroll = new TLCheckBox();
			HideTray = new TLCheckBox();
			
			StandaloneBackground = new TLPath();

			GSensor = new TLCheckBox();
            GSensor.Changed += new EventHandler(Settings_TextChanged);
			Haptic = new TLCheckBox();
            Haptic.Changed += new EventHandler(Settings_TextChanged);
			Friction = new TLNumber();
			Friction.Precision = 10;
			Friction.Min = 0;
			Friction.Max = 10;
			// The slider shows friction rescaled to 0..10. For example, a stored friction of 1.0
			// gives (1.0 - 0.98) * 25 = 0.5. Settings_TextChanged applies the inverse when the
			// value changes.
			Friction.Value = ((GlobalSettings.Friction - 0.98f) * 25f).ToString(Tools._NumberFormatInfo);
			Friction.Changed += new EventHandler (Settings_TextChanged);
			Acc = new TLNumber();
			Acc.Precision = 10;
			Acc.Min = 1;
			Acc.Max = 10;
			Acc.Value = GlobalSettings.Acceleration.ToString(Tools._NumberFormatInfo);
			Acc.Changed += new EventHandler (Settings_TextChanged);
			GSensSens = new TLNumber();
            GSensSens.Changed += new EventHandler(Settings_TextChanged);
			GSensSens.Precision = 10;
			GSensSens.Min = 1;
			GSensSens.Max = 10;
			GSensSens.Value = GlobalSettings.GSensorSensibility.ToString(Tools._NumberFormatInfo);
			DebugEnabled = new TLCheckBox();
			DebugEnabled.Changed += new EventHandler(Settings_TextChanged);
			ShowFPS = new TLCheckBox();
			ShowFPS.Changed += new EventHandler(Settings_TextChanged);
			UseDirectDraw = new TLCheckBox();
            UseDirectDraw.Changed += new EventHandler(Settings_TextChanged);

            TrueTypeEnabled = new TLCheckBox();
            TrueTypeEnabled.Changed += new EventHandler(Settings_TextChanged);

			GSensor.Text = "GSensor";
			GSensor.Value = GlobalSettings.GSensor.ToString ();
			Haptic.Text = "Enable haptic feedback";
			Haptic.Value = GlobalSettings.HapticFeedback.ToString ();
			DebugEnabled.Text = "Enable log file";
			DebugEnabled.Value = GlobalSettings.DebugEnabled.ToString ();
            TrueTypeEnabled.Text = "Enable truetype";
            TrueTypeEnabled.Value = GlobalSettings.TrueType.ToString();
            ShowFPS.Text = "Show FPS";
            ShowFPS.Value = GlobalSettings.ShowFPS.ToString();
            UseDirectDraw.Text = "Hardware acceleration";
            UseDirectDraw.Value = GlobalSettings.UseDirectDraw.ToString();

            HideBottom.Text = "Hide bottom bar";
			OutsideScroll.Text = "Outside today scroll";
            HideTray.Text = "Hide tray bar";
            HideTray.Value = "True";
			
			LoadTodayInfo ();
			LoadStandaloneInfo ();
		}

		/// <summary>
		/// Boolean.Parse assumes HideBottom.Value is always "True" or "False", as every assignment
		/// in this class sets it. A worked case: with a height of 268 and a MenuHeight of 26,
		/// checking the box gives 294, and unchecking it gives 268 again.
		/// </summary>
		void HideBottom_Changed(object sender, EventArgs e) {
            bool value = Boolean.Parse(HideBottom.Value);
            // bottomBarInHeight records whether TodayHeight already includes the menu bar height. The
            // guard keeps repeated events from adding or removing MenuHeight twice.
            if (value && !bottomBarInHeight) {
                //is not configured to be hidden, set it
                TodayHeight.Value = (Int32.Parse(TodayHeight.Value) + SystemInformation.MenuHeight).ToString();
                bottomBarInHeight = true;
            } else if (!value && bottomBarInHeight) {
                //it's configured to be hidden, unset it
                TodayHeight.Value = (Int32.Parse(TodayHeight.Value) - SystemInformation.MenuHeight).ToString();
                bottomBarInHeight = false;
            }
		}

		/// <summary>
		/// Reads the chosen theme's config.xml, using TodayTheme.Name as the theme folder. vars.xml
		/// is optional; if it fails to load, an empty XmlDocument is passed on. The height and bar
		/// flag are copied only when the theme declares a height above zero. Any failure, such as a
		/// missing config.xml or a missing configuration element, is only written to the debug
		/// output.
		/// </summary>
		void TodayTheme_Changed(object sender, EventArgs e) {
			try {
				//config to find
				XmlDocument doc = new XmlDocument ();
				doc.Load(TodayTheme.Name + "\\config.xml");
				
				//vars xml
				XmlDocument doc_var = new XmlDocument ();
				try {
				    doc_var.Load(TodayTheme.Name + "\\vars.xml");
				} catch (Exception) {}
				
				//reset config
			    Config.ResetConfig();
				//read config
                Config config = new Config(doc.GetElementsByTagName("configuration")[0], doc_var, TodayTheme.Name);

				if (config.Height > 0) {
					// bottomBarInHeight is set before HideBottom.Value so that HideBottom_Changed,
					// should it run, finds the state already matching and leaves the height alone.
					// TodayHeight is then taken from the theme as is.
					bottomBarInHeight = config.HideBottomBar;
					HideBottom.Value = config.HideBottomBar.ToString();
					TodayHeight.Value = config.Height.ToString();
				}
		    } catch (Exception e_) {
		        Debug.WriteLine(e_, "Exception");
			}
		}

		/// <summary>
		/// Each control writes straight into GlobalSettings, and nothing reaches disk until save()
		/// calls GlobalSettings.Save. Friction is converted back from the 0..10 scale: a slider
		/// value of 0.5 gives 0.5 / 25 + 0.98 = 1.0.
		/// </summary>
		void Settings_TextChanged(object sender, EventArgs e)
		{
            if (sender == Haptic)
                GlobalSettings.HapticFeedback = Boolean.Parse(Haptic.Value);
            if (sender == TrueTypeEnabled)
                GlobalSettings.TrueType = Boolean.Parse(TrueTypeEnabled.Value);
			if (sender == GSensor)
				GlobalSettings.GSensor = Boolean.Parse (GSensor.Value);
			if (sender == Acc)
				GlobalSettings.Acceleration = float.Parse (Acc.Value, Tools._NumberFormatInfo);
			if (sender == Friction)
				GlobalSettings.Friction = (float)(float.Parse (Friction.Value, Tools._NumberFormatInfo) / 25f + 0.98);
			if (sender == GSensSens)
				GlobalSettings.GSensorSensibility = Int32.Parse (GSensSens.Value);
			if (sender == DebugEnabled)
				GlobalSettings.DebugEnabled = Boolean.Parse (DebugEnabled.Value);
			if (sender == ShowFPS)
				GlobalSettings.ShowFPS = Boolean.Parse (ShowFPS.Value);
			if (sender == UseDirectDraw)
            {
				// Without hardware support the checkbox is forced back to False, and
				// GlobalSettings.UseDirectDraw is left as it was.
				if (GlobalSettings.IsHWAvailable)
                    GlobalSettings.UseDirectDraw = Boolean.Parse(UseDirectDraw.Value);
                else
                    UseDirectDraw.Value = false.ToString();
            }
		}

        /// <summary>
        /// Opens ThemeManager starting from the clicked control's current theme path. On OK, the
        /// control's Name gets the full path and its Value the display name. The manager's
        /// ConfigLauncher event opens SetupConfig for a theme from inside the picker. Errors are
        /// only logged, and on that path the manager is not disposed.
        /// </summary>
        void Theme_Clicked(object sender, MouseEventArgs e) {
            try {
                Debug.WriteLine("Going to select a theme.");
                TLControl control = sender as TLControl;
                ThemeManager tm = new ThemeManager(control.Name);
                tm.ConfigLauncher += new ThemeManager.ClickListener(tm_ConfigLauncher);
                tm.ShowDialog();
                if (tm.DialogResult == DialogResult.OK) {
                    Debug.WriteLine("Theme selected ok " + tm.Value);
                    String folder_name = tm.Value;
                    control.Name = tm.Value;
                    // Name receives the full theme path and Value only its last folder, so
                    // "\Themes\Blue" shows "Blue"; no theme (the chosen one was deleted) shows nothing.
                    int i_slash = folder_name.LastIndexOf("\\") + 1;
                    folder_name = folder_name.Substring(i_slash, (folder_name.Length - i_slash));
                    control.Value = folder_name;
                    Debug.WriteLine("Setting name to: " + folder_name);
                } else {
                    Debug.WriteLine("Theme selection canceled");
                }
                tm.Dispose();
            } catch (Exception e_) {
                Debug.WriteLine("Error selection theme: " + e_);
            }
        }

		/// <summary>
		/// Clears loaded configuration before SetupConfig reads the theme's config.xml. Failures to
		/// open the setup dialog are ignored.
		/// </summary>
		void tm_ConfigLauncher (string theme) {
			try {
				Config.ResetConfig();
				SetupConfig sc = new SetupConfig (theme, "config.xml");
				sc.ShowDialog();
			} catch (Exception ) {
			}
		}

		/// <summary>
		/// TodayHeight is limited to the full screen height. The scroll flag is True only when the
		/// Today item's type reads "5", matching what save() writes.
		/// </summary>
		void LoadTodayInfo ()
		{
			TodayHeight.Max = Screen.PrimaryScreen.Bounds.Height;
			
			//load outside today
			OutsideScroll.Value = (RegHelper.readKey("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Today\\Items\\ThrottleToday\\type").ToString().Equals("5")).ToString ();
			
			object val;
			//load bottom hide
			val = RegHelper.readKey ("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\HideBottom");
			Boolean hide_bottom = false;
			if (val != null) {
				try {
                    hide_bottom = Boolean.Parse(val.ToString());
                    // The flag is set from the registry before HideBottom.Value, so the stored
                    // height below, which already reflects a hidden bar, is not adjusted again.
                    bottomBarInHeight = hide_bottom;
                } catch (Exception e) {
        			Debug.WriteLine(e, "Exception");
    			}
			}
			HideBottom.Value = hide_bottom.ToString ();
			
			//load today plugin height
			string storedHeight = RegHelper.readKey ("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\TodayHeight").ToString();
            if (storedHeight != "") {
                TodayHeight.Value = storedHeight;
            } else {
                TodayHeight.Value = (Screen.PrimaryScreen.WorkingArea.Height - SystemInformation.MenuHeight).ToString();
            }
			
			//load today theme
			val = RegHelper.readKey ("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\TodayPluginSetup");
			// The registry holds the full theme path. Name keeps it for save(), while Value shows
			// the text after the last backslash; a value with no backslash shows as is, since
			// LastIndexOf returns -1 and the start index becomes 0.
			if (val != null && !"".Equals (val)) {
				TodayTheme.Value = val.ToString ();
				int i_slash = TodayTheme.Value.LastIndexOf ("\\")+1;
				TodayTheme.Value = TodayTheme.Value.Substring (i_slash, TodayTheme.Value.Length - i_slash);
				
				TodayTheme.Name = val.ToString ();
			}
		}

		/// <summary>
		/// Loads the background path and the standalone theme from the registry. It also attaches
		/// the file picker handler to the background control.
		/// </summary>
		void LoadStandaloneInfo ()
		{
			
			object val;
			//load main app background
			val = RegHelper.readKey ("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\MainAppBackground");
			if (val != null) {
				StandaloneBackground.Value = val.ToString ();
			}
			StandaloneBackground.OpenPathDialog += new EventHandler(StandaloneBackground_OpenPathDialog);
			
			//load standard menu theme
			val = RegHelper.readKey ("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\MainAppSetup");
			// Same split as for the Today theme: the full path goes into Name and the last folder
			// into Value.
			if (val != null && !"".Equals (val)) {
				StandaloneTheme.Value = val.ToString ();
				int i_slash = StandaloneTheme.Value.LastIndexOf ("\\")+1;
				StandaloneTheme.Value = StandaloneTheme.Value.Substring (i_slash, StandaloneTheme.Value.Length - i_slash);
				
				StandaloneTheme.Name = val.ToString ();
			}
		}

		/// <summary>
		/// Starts the picker at the current path. On OK, Value and Name both hold the chosen file,
		/// and save() later writes Value.
		/// </summary>
		void StandaloneBackground_OpenPathDialog(object sender, EventArgs e) {
			TLControl control = (TLControl) sender;                
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.FileName = control.Value;
			ofd.Filter = "*.jpg,*.png,*.bmp";
	        if (ofd.ShowDialog() == DialogResult.OK){
	            control.Value = ofd.FileName;
	            control.Name = ofd.FileName;
	        }
		}

        /// <summary>
        /// Adds the Today panel with the theme picker, a reload button and a nested "Advanced
        /// settings" panel for the height, the bottom bar and the scroll option.
        /// </summary>
        public void CreateTodayConfig() {
            TLDropDownPanel todayPanel = new TLDropDownPanel();
            todayPanel.MarginY = (int) (10 / Scale);
            MainPanel.Add(todayPanel);
			
			todayPanel.Text = "Today screen plugin";
            todayPanel.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
            todayPanel.PaddingY = (int) (10 / Scale);
			
			TLLabel todayLabel = new TLLabel();
			todayLabel.Text = "Theme:";
			todayPanel.Add(todayLabel);
            todayPanel.Add(TodayTheme);
            
            todayPanel.Add(new TLSeparator());
            
            TLAdvancedInput tlai = new TLAdvancedInput();
            tlai.Value = "Reload today plugin";
            tlai.Clicked += new MouseEventHandler(tlai_Clicked);
            todayPanel.Add(tlai);
            
            todayPanel.Add(new TLSeparator());
            
            TLDropDownPanel todayDrop = new TLDropDownPanel();
            
            todayDrop.MarginY = (int) (10 / Scale);
            todayDrop.Text = "Advanced settings";
			
			todayLabel = new TLLabel ();
			todayLabel.Text = "Today plugin height";
			todayDrop.Add (todayLabel);
			todayDrop.Add (TodayHeight);
			todayDrop.Add (new TLSeparator ());
			
			todayDrop.Add (HideBottom);
            todayDrop.Add(OutsideScroll);
            todayDrop.PaddingY = (int) (10 / Scale);
            todayDrop.PaddingX = (int) (10 / Scale);
            
            todayPanel.Add(todayDrop);
        }

        /// <summary>
        /// After confirmation, save() runs first, so the reloaded plugin reads the new values;
        /// save() shows its own message box. The Today item is then disabled and enabled again,
        /// with a broadcast after each registry write. The work runs on a new thread so the Sleep
        /// pauses do not block the dialog. Finally the desktop window is brought to the foreground.
        /// </summary>
        private void tlai_Clicked(object sender, MouseEventArgs e) {
            DialogResult r = MessageBox.Show("This will save all your changes and reload your today plugin. Do you want to reload the plugin?", "Reload", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (DialogResult.Yes == r) {
                save();
                Thread t = new Thread(delegate() {
                    //Disable the today plugin
                    RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Today\\Items\\ThrottleToday\\enabled", 0);
                    PlatformAPIs.SendMessage(PlatformAPIs.HWND_BROADCAST, 26u, 242L, 0L);
                    Thread.Sleep(2000);

                    //Enable it again
                    RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Today\\Items\\ThrottleToday\\enabled", 1);
                    PlatformAPIs.SendMessage(PlatformAPIs.HWND_BROADCAST, 26u, 242L, 0L);

                    Thread.Sleep(1000);
                    PlatformAPIs.SetForegroundWindow(PlatformAPIs.GetDesktopWindow());

                });
                t.Start();
            }
        }

        /// <summary>
        /// Writes the dialog's values to the registry under the launcher's key. Null background and
        /// height values are written as empty strings, and LoadTodayInfo treats an empty height as
        /// a request for the default. The scroll choice becomes item type 5 when checked and 4
        /// otherwise.
        /// </summary>
        private void save() {
            RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\MainAppBackground", StandaloneBackground.Value ?? "");
            RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\TodayHeight", TodayHeight.Value ?? "");

			RegHelper.setKey ("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\MainAppSetup", StandaloneTheme.Name);
            RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\TodayPluginSetup", TodayTheme.Name);

            RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Today\\Items\\ThrottleToday\\type", ((OutsideScroll.Value == "True") ? 5 : 4));
            RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\HideBottom", HideBottom.Value);
            RegHelper.setKey("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\HideTray", HideTray.Value);

			// The AppDB is saved only once the application editor has been opened in this session.
			if (appdbflag) {
				ThrottleLibrary.Componentes.AppDB.AppDB.GetInstance().save();
			}
			GlobalSettings.Save();

            MessageBox.Show("Changes saved!", "Saved", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

		/// <summary>
		/// Adds the standalone panel. Its theme and background controls were already filled by
		/// LoadStandaloneInfo.
		/// </summary>
		public void CreateStandAloneConfig() {
            TLDropDownPanel smPanel = new TLDropDownPanel();            
            MainPanel.Add(smPanel);
			
			smPanel.Text = "Standalone application";
            smPanel.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
            smPanel.PaddingY = (int) (10 / Scale);
			
			TLLabel stdLabel = new TLLabel ();
			stdLabel.Text = "Theme";
			smPanel.Add (stdLabel);
            smPanel.Add(StandaloneTheme);
            
            smPanel.Add(new TLSeparator());
            
            stdLabel = new TLLabel();            
            stdLabel.Text = "Background";
            smPanel.Add(stdLabel);
            smPanel.Add(StandaloneBackground);
        }

		/// <summary>
		/// Adds the general panel. Its controls push each change straight into GlobalSettings
		/// through Settings_TextChanged. The note under the hardware acceleration option depends on
		/// GlobalSettings.IsHWAvailable, which also decides whether that option can be turned on.
		/// </summary>
		public void CreateSettings() {
			TLDropDownPanel generalPanel = new TLDropDownPanel();
            generalPanel.MarginY = (int) (10 / Scale);
			generalPanel.Text = "General settings";
            generalPanel.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
            MainPanel.Add(generalPanel);

            TLAdvancedInput allButton = new TLAdvancedInput();
            allButton.Value = "Edit installed applications";
            allButton.Clicked += new MouseEventHandler(applications_Clicked);
            generalPanel.Add(allButton);
            generalPanel.Add(new TLSeparator());
            
            generalPanel.Add(Haptic);
            generalPanel.Add(new TLSeparator());
            
            TLLabel tempLabel = new TLLabel();
            tempLabel.Text = "Friction";
            generalPanel.Add(tempLabel);
            generalPanel.Add(Friction);
            
            tempLabel = new TLLabel();
            tempLabel.Text = "Acceleration";
            generalPanel.Add(tempLabel);
            generalPanel.Add(Acc);
            generalPanel.Add(DebugEnabled);
            generalPanel.Add(TrueTypeEnabled);
            generalPanel.Add(new TLSeparator());

            generalPanel.Add(ShowFPS);
            tempLabel = new TLLabel();
            tempLabel.Text = "Enable ShowFPS only to test how fast TL can " +
                "work on your device. After testing disable this option as it may cause system slow down and battery drain.";
            tempLabel.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
            generalPanel.Add(tempLabel);
            generalPanel.Add(new TLSeparator());

            generalPanel.Add(UseDirectDraw);
            if (GlobalSettings.IsHWAvailable) {
                tempLabel = new TLLabel();
                tempLabel.Text = "This option will enable hardware acceleration. Currently this option is experimental";
                tempLabel.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
                generalPanel.Add(tempLabel);
            } else {
                tempLabel = new TLLabel();
                tempLabel.Text = "No OpenGL ES driver was found (libgles_cm.dll). This option will not be available";
                tempLabel.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
                generalPanel.Add(tempLabel);
            }
		}

		/// <summary>
		/// Marks the AppDB for saving and opens AppEditor without waiting, so the dialog stays
		/// usable while the editor is open.
		/// </summary>
		void applications_Clicked(object sender, MouseEventArgs e) {
			this.appdbflag = true;
            AppEditor w = new AppEditor();
            w.Show();
		}

        public void CreateApplicationsConfig() {
        }

        /// <summary>
        /// Adds the About panel with the product line, the author text, the disclaimer, the
        /// donation note and a link button.
        /// </summary>
        public void CreateAboutConfig() {
            TLDropDownPanel aboutPanel = new TLDropDownPanel();
            aboutPanel.MarginY = (int) (10 / Scale);
            aboutPanel.Text = "About ThrottleLauncher";
            aboutPanel.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
            MainPanel.Add(aboutPanel);

            TLLabel label1 = new TLLabel();
            label1.Text = "ThrottleLauncher 1.0 RC4";
            label1.Font = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold);
            label1.ForeColor = Color.DarkBlue;
            aboutPanel.Add(label1);

			label1 = new TLLabel ();
			label1.Text = author;
			label1.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Italic);
            label1.ForeColor = Color.Black;
			aboutPanel.Add (label1);

            aboutPanel.Add(new TLSeparator());

            label1 = new TLLabel();
            label1.Text = disclaimer;
            label1.Font = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Italic);
            label1.ForeColor = Color.Black;
            aboutPanel.Add(label1);

            aboutPanel.Add(new TLSeparator());

            label1 = new TLLabel();
            label1.Text = donate;
            label1.Font = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Italic);
            label1.ForeColor = Color.Black;
            aboutPanel.Add(label1);
			
			aboutPanel.Add(new TLSeparator());

            TLAdvancedInput cfu = new TLAdvancedInput();
            cfu.Value = check_link;
            cfu.Clicked += new MouseEventHandler(updates_Clicked);
			aboutPanel.Add(cfu);
        }

        /// <summary>
        /// Opens the update page with the system's default handler for the address.
        /// </summary>
        private void updates_Clicked(object sender, MouseEventArgs e) {
            Process.Start("http://www.launcher-home.example", "");
        }

		/// <summary>
		/// The license state is refreshed on every activation, so the label reflects any change
		/// made while the form was inactive, for example by the download tool started from
		/// linfo_Click.
		/// </summary>
		protected override void OnActivated(EventArgs e) {
			base.OnActivated (e);
			OSL.Init ();
			checkLicense ();
		}

		/// <summary>
		/// When OSL.Y is true, the label turns red with a prompt. Otherwise it turns green and
		/// lists OSL.g and OSL.s, plus OSL.dt when OSL.type is above 1.
		/// </summary>
		private void checkLicense ()
		{
			if (licenseInfo == null) return;

			if (OSL.Y) {
				licenseInfo.ForeColor = Color.Red;
				licenseInfo.Text = "Licensed not valid or expired.\nPlease go to: www.launcher-home.example\nto get a completly free license";
			} else {
				licenseInfo.ForeColor = Color.DarkGreen;
				licenseInfo.Text = "Licensed by: "+OSL.g+(OSL.type > 1 ? "\nValid until: "+(OSL.dt.ToString("dd MMM yyyy")) : "")+"\nSN:"+OSL.s;
			}
		}

        /// <summary>
        /// The license label is created and filled before it is added to the panel. Both the label
        /// and the "Download license" button start the same download tool. The device id is shown
        /// in a text box below them.
        /// </summary>
        public void CreateLicense() {
            TLDropDownPanel licensePanel = new TLDropDownPanel();
            licensePanel.MarginY = (int) (10 / Scale);
            licensePanel.Text = "License";
            licensePanel.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
            MainPanel.Add(licensePanel);

			licenseInfo = new TLLabel ();
			licenseInfo.Clicked += new MouseEventHandler (linfo_Click);

			checkLicense ();
			
			licensePanel.Add(licenseInfo);

			TLAdvancedInput downloadLicense = new TLAdvancedInput ();
			downloadLicense.Value = "Download license";
			downloadLicense.Clicked += new MouseEventHandler (linfo_Click);
			licensePanel.Add (downloadLicense);
			
			licensePanel.Add (new TLSeparator());
			
			TLLabel temp = new TLLabel ();
			temp.Text = "Device id:";
			licensePanel.Add (temp);
			
			TLTextBox idBox = new TLTextBox ();
			idBox.Value = DeviceID.GetDeviceID();
			licensePanel.Add(idBox);
        }

		/// <summary>
		/// Used for both the license label and the download button, so the sender and arguments are
		/// ignored.
		/// </summary>
		void linfo_Click(object sender, EventArgs e) {
			// The download tool is expected next to this assembly.
			string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			System.Diagnostics.Process.Start(path + "\\ThsDownload.exe", "");
		}

		/// <summary>
		/// Builds the Save and Exit menu, sets the client size and turns off the minimize box. The
		/// constructor calls it after all the panels are built.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Save";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Exit";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// ThrottleConfigNew
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ThrottleConfigNew";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Closes without saving, so changes already pushed into GlobalSettings stay unsaved unless
		/// Save was used.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Save writes the registry values, the AppDB when flagged, and GlobalSettings, then
		/// confirms with a message box.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			save();
		}
	}	
}
