/*
 * Settings dialog where the user picks an update interval, temperature units and a list of
 * locations, with each change written straight into the dialog's own Config instance. LoadContents
 * rebuilds every control from that Config. It runs on Load and again after each location is added
 * or removed. The Config is saved when the dialog closes with DialogResult OK, which the
 * constructor sets in advance, so only Cancel discards the edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ThrottleControls;
using ThrottleControls.Controls;
using ThrottleControls.Dialog;

namespace TLWeather {
    class WeatherConfig : TLDialog {
        private TLLabel updateEveryLabel;
        private TLComboBox updateTime;
        private TLComboBox units;
        private Config config;
        /// <summary>
        /// Shrinks by dividing by scale, so 32x32 with scale 2 gives 16x16. It disposes the source
        /// bitmap, so callers must not use bm afterwards.
        /// </summary>
        private static Bitmap ScaleImage(Bitmap bm, float scale) {
            Bitmap scaledImage = new Bitmap((int)(bm.Width / scale), (int)(bm.Height / scale));
            Graphics gr = Graphics.FromImage(scaledImage);
            gr.DrawImage(bm, new Rectangle(0, 0, scaledImage.Width, scaledImage.Height),
                         new Rectangle(0, 0, bm.Width, bm.Height),
                         GraphicsUnit.Pixel);
            gr.Dispose();
            bm.Dispose();
            return scaledImage;
        }
        Font f = new Font(FontFamily.GenericSansSerif, 11, FontStyle.Bold);
        /// <summary>
        /// Shared delete icon, scaled once by the first dialog and then reused by every
        /// LocationContainer button.
        /// </summary>
        public static Bitmap delete = null;

        public WeatherConfig() {
            // Sizes are divided by the dialog Scale, so 10 becomes 5 when Scale is 2.
            MainPanel.PaddingX = (int)(10 / Scale);
            MainPanel.PaddingY = (int)(10 / Scale);
            config = new Config();
            if (delete == null)
                delete = ScaleImage(WeatherResources.delete, Scale);
            // Preset to OK so that closing the dialog any way other than Cancel still saves the
            // Config.
            this.DialogResult = DialogResult.OK;
            this.Load += new EventHandler(WeatherConfig_Load);
            this.Closed += new EventHandler(WeatherConfig_Closed);
            this.Menu = new MainMenu();
            MenuItem ok = new MenuItem();
            ok.Text = "OK";
            ok.Click += new EventHandler(Ok_Click);
            Menu.MenuItems.Add(ok);
            MenuItem cancel = new MenuItem();
            cancel.Text = "Cancel";
            cancel.Click += new EventHandler(Cancel_Click);
            Menu.MenuItems.Add(cancel);
        }


        #region Eventhandling
        private void Ok_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void Cancel_Click(object sender, EventArgs e) {
            // Setting Cancel here is what stops WeatherConfig_Closed from saving.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void WeatherConfig_Closed(object sender, EventArgs e) {
            // Edits already live in config; this is the only point where they are persisted.
            if (this.DialogResult == DialogResult.OK) {
                config.Save();
            }
        }

        private void WeatherConfig_Load(object sender, EventArgs e) {
            LoadContents();
        }
        #endregion

        private TLLabel NewLabel(string Text, string Value) {
            TLLabel ret = new TLLabel();
            ret.Text = Text;
            ret.Value = Value;
            ret.PaddingY = (int)(10 / Scale);
            ret.PaddingX = (int)(10 / Scale);
            return ret;
        }

        /// <summary>
        /// Clears and rebuilds the whole panel, so the earlier controls and their handlers are
        /// dropped each time.
        /// </summary>
        private void LoadContents() {
            this.MainPanel.Controls.Clear();
            TLDropDownPanel settingsPanel = new TLDropDownPanel();
            settingsPanel.MarginX = (int)(10 / Scale);
            settingsPanel.MarginY = (int)(10 / Scale);
            this.MainPanel.Add(settingsPanel);
            settingsPanel.Text = "Settings";
            settingsPanel.Font = f;
            updateEveryLabel = new TLLabel();
            updateEveryLabel.Text = "Update every...";
            updateTime = new TLComboBox();
            // Values are minutes, with -1 for never; updateTime_Changed parses the selected Value
            // back with Int32.Parse.
            updateTime.Add(NewLabel("Never", "-1"));
            updateTime.Add(NewLabel("5 minutes", "5"));
            updateTime.Add(NewLabel("15 minutes", "15"));
            updateTime.Add(NewLabel("30 minutes", "30"));
            updateTime.Add(NewLabel("1 hour", "60"));
            updateTime.Add(NewLabel("2 hours", "120"));
            updateTime.Value = config.UpdateTime.ToString();
            updateTime.Changed += new EventHandler(updateTime_Changed);
            units = new TLComboBox();
            units.Add(NewLabel("Celsius degrees", "c"));
            units.Add(NewLabel("Fahrenheit degrees", "f"));
            units.Value = config.Units;
            units.Changed += new EventHandler(units_Changed);
            settingsPanel.Add(updateEveryLabel);
            settingsPanel.Add(updateTime);
            TLLabel unitsLabel = new TLLabel();
            unitsLabel.Text = "Temperature units";
            settingsPanel.Add(unitsLabel);
            settingsPanel.Add(units);
            TLDropDownPanel sourcesPanel = new TLDropDownPanel();
            sourcesPanel.Text = "Locations";
            sourcesPanel.MarginX = (int)(10 / Scale);
            sourcesPanel.MarginY = (int)(10 / Scale);
            sourcesPanel.Font = f;
            TLAdvancedInput tlai = new TLAdvancedInput();
            tlai.Value = "Add location";
            tlai.Clicked += new MouseEventHandler(tlai_Clicked);
            TLLabel help = new TLLabel();
            help.Text = "You can use:\n- 'auto' to allow ThrottleLauncher to atomatically detect your location\n- Accuweather location code\n- Accuweather location code preceded by '#' for an alternative source (ConflippersWeather)\n- Google weather source (use 'City, Country' format)";
            help.Font = new Font(this.Font.Name, 7, FontStyle.Regular);
            sourcesPanel.Add(tlai);
            sourcesPanel.Add(help);
            this.MainPanel.Add(sourcesPanel);
            sourcesPanel.Add(new TLSeparator());
            // One row per configured location, each with a delete button wired to delete_Clicked
            // and followed by a separator.
            foreach (string s in config.Locations) {
                LocationContainer tlp = new LocationContainer(s, Scale);
                tlp.Font = f;
                sourcesPanel.Add(tlp);
                tlp.delete.Clicked += new MouseEventHandler(delete_Clicked);
                sourcesPanel.Add(new TLSeparator());
            }
        }

        void updateTime_Changed(object sender, EventArgs e) {
            // Int32.Parse throws if Value is not an integer; every option value added in
            // LoadContents is one.
            config.UpdateTime = Int32.Parse((sender as TLControl).Value);
        }

        void units_Changed(object sender, EventArgs e) {
            config.Units = (sender as TLControl).Value;
        }

        void delete_Clicked(object sender, MouseEventArgs e) {
            // The button's Tag holds the location string set by LocationContainer, so this removes
            // the matching entry before the list is rebuilt.
            config.Locations.Remove((sender as TLControl).Tag as string);
            LoadContents();
        }

        void tlai_Clicked(object sender, MouseEventArgs e) {
            using (TextInputDialog tld = new TextInputDialog()) {
                // The text is added as typed, without checking it against the formats listed in
                // the help label.
                if (tld.ShowDialog() == DialogResult.OK) {
                    string txt = tld.Value;
                    config.Locations.Add(txt);
                    LoadContents();
                }
                tld.Dispose();
            }
        }
        /// <summary>
        /// One row of the location list: the location name plus a delete button whose Tag carries
        /// the same string for delete_Clicked.
        /// </summary>
        class LocationContainer : TLHorizontalPanel {
            public TLLabel label = new TLLabel();
            public TLButton delete = new TLButton();
            public LocationContainer(string location, float Scale) {
                this.Value = location;
                this.PaddingX = (int)(6 / Scale);
                this.PaddingY = (int)(6 / Scale);
                this.Add(label);
                this.Add(delete);
                this.delete.Tag = location;
                this.delete.Picture = WeatherConfig.delete;
                this.label.Text = location;
                this.Resized += new EventHandler(LocationContainer_Resized);
            }

            void LocationContainer_Resized(object sender, EventArgs e) {
                // Gives the label the width the button leaves: a width of 200, a button of 30 and
                // padding of 3 give 164. PaddingY stands in for horizontal padding and equals
                // PaddingX here.
                this.label.Width = this.Width - delete.Width - 2 * PaddingY;
            }
        }
    }
}
