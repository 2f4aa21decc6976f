/*
 * A Windows Mobile dialog that lists widget folders from two places and lets the user tick the
 * active ones, delete them, open their settings through an event, and create shortcut or contact
 * widgets by writing a widget.xml into a new folder. The caller passes the current selection as a
 * comma-separated string and reads Value back after the dialog closes. The Closing handler
 * rebuilds Value from the ticks and frees the preview bitmaps. Load builds the panel from disk,
 * and both add actions save the ticks with UpdateValue before rerunning Load, so the rebuild keeps
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Security;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Utils;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Forms;

namespace ThrottleLibrary.Conf{

    public class WidgetManager : ThrottleControls.TLDialog
    {
        /// <summary>
        /// Shared by every instance and scaled only once, with the first dialog's Scale; later
        /// dialogs reuse them even if their Scale differs.
        /// </summary>
        public static Bitmap delete = null;
        public static Bitmap settings = null;

        private System.ComponentModel.IContainer components = null;
        
        public string Value = ""; // comma separated list of widget dirs to load
        public List<string> Configured = new List<string>(); // list of configured widgets
        /// <summary>
        /// Preview bitmaps created by Load; each is disposed and the list cleared when the dialog
        /// closes.
        /// </summary>
        public List<IDisposable> Resources = new List<IDisposable>();

        /// <summary>
        /// Folder whose Widgets subfolder is searched in addition to WidgetsPath.
        /// </summary>
        public string configPath = "";

        public WidgetManager(string value,string configPath)
        {
            this.configPath = configPath;
            if (delete == null)
            {
                delete = ScaleImage(Recursos.delete, Scale);
                settings = ScaleImage(Recursos.settings, Scale);
            }
            // Preset to OK, so the dialog reports OK unless the Cancel item sets Cancel.
            DialogResult = DialogResult.OK;
            // A null selection keeps the empty default, which Load treats as nothing ticked.
            if (value != null) Value = value;
            InitializeComponent();
        }

        System.Windows.Forms.MainMenu mainMenu1;
        System.Windows.Forms.MenuItem menuItem1;
        System.Windows.Forms.MenuItem menuItem2;
        
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the soft-key menu and wires the events: the OK item to OK_Click, the Cancel item
        /// to menuItem1_Click (which sets Cancel), and Closing to the handler that saves the ticks
        /// and frees resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();
            
            mainMenu1.MenuItems.Add(menuItem1);
            mainMenu1.MenuItems.Add(menuItem2);
            menuItem1.Text = "OK";
            menuItem1.Click+=new EventHandler(OK_Click);
            menuItem2.Text = "Cancel";
            menuItem2.Click+=new EventHandler(menuItem1_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = mainMenu1;
            this.Name = "WidgetManager";
            this.MinimizeBox = false;
            this.Text = "Widget Manager";
            this.Load+=new EventHandler(WidgetManager_Load);
            this.Closing+=new System.ComponentModel.CancelEventHandler(WidgetManager_Closed);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One row per widget: a horizontal strip with the tick box, a settings button and a delete
        /// button, with Load adding a preview picture below when there is one. All three controls
        /// carry the container in Tag, which is how the click handlers find the widget name.
        /// </summary>
        private class WidgetContainer : ThrottleControls.Controls.TLVerticalPanel
        {
            public ThrottleControls.Controls.TLCheckBox checkbox = new ThrottleControls.Controls.TLCheckBox();
            public ThrottleControls.Controls.TLButton delete = new ThrottleControls.Controls.TLButton();
            public ThrottleControls.Controls.TLButton config = new ThrottleControls.Controls.TLButton();

            public WidgetContainer() : base()
            {
                ThrottleControls.Controls.TLHorizontalPanel hp = new ThrottleControls.Controls.TLHorizontalPanel();
                Add(hp);
                hp.Add(checkbox);
                hp.Add(config);
                hp.Add(delete);
                checkbox.Tag = this;
                config.Tag = this;
                delete.Tag = this;
                config.Picture = settings;
                delete.Picture = WidgetManager.delete;
                Resized += new EventHandler(WidgetContainer_Resized);
            }

            void WidgetContainer_Resized(object sender, EventArgs e)
            {
                // The tick box takes the width the two buttons leave. For a 220-pixel row with
                // 24-pixel buttons and PaddingY 10, it gets 220 - 24 - 24 - 20 = 152.
                checkbox.Width = Width - config.Width - delete.Width - 2 * PaddingY;
            }
        }

        /// <summary>
        /// Fills the panel with the add buttons and the available widgets
        /// </summary>
        private void WidgetManager_Load(object sender, EventArgs e)
        {
            // load widgets into widget container containers
            MainPanel.Controls.Clear();

            // add panel for buttons "Add contatcs" and "Add application"
            ThrottleControls.Controls.TLHorizontalPanel hp = new ThrottleControls.Controls.TLHorizontalPanel();
            // tlhp_Resized divides this strip evenly between the two inputs added below.
            hp.Resized += new EventHandler(tlhp_Resized);
            // Padding is divided by Scale, the same factor ScaleImage divides image sizes by, so
            // spacing changes along with the images.
            hp.PaddingX = (int)(10 / Scale);
            ThrottleControls.Controls.TLAdvancedInput tlai = new  ThrottleControls.Controls.TLAdvancedInput();
            tlai.Value = "Add Contact";
            tlai.Clicked += new System.Windows.Forms.MouseEventHandler(menuItem4_Click);            
            hp.Add(tlai);
            tlai = new ThrottleControls.Controls.TLAdvancedInput();
            tlai.Value = "Add Application";
            tlai.Clicked += new System.Windows.Forms.MouseEventHandler(menuItem3_Click);
            hp.Add(tlai);
            MainPanel.Add(hp);
            
            // widgets directories list
            List<string> ws = new List<string>();
            // Widgets come from the program's own Widgets folder and from the one under
            // configPath. A missing folder is skipped rather than causing a failure.
            if(Directory.Exists(WidgetsPath)) ws.AddRange(Directory.GetDirectories(WidgetsPath));
            if (Directory.Exists(configPath + "\\Widgets")) ws.AddRange(Directory.GetDirectories(configPath + "\\Widgets"));
            // list active widgets
            string vs = ","+Value+",";
            // create widgets list
            List<WidgetContainer> widgets = new List<WidgetContainer>();
            foreach (string widgetDir in ws)
            {
                int index = widgetDir.LastIndexOf('\\');
                string imagen = widgetDir + "\\preview.jpg";
                Bitmap bp = null;
                if (File.Exists(imagen)){
                    // On every Load the preview is read and scaled again from disk. The scaled
                    // copy goes into Resources so it is disposed when the dialog closes.
                    bp = ScaleImage(new Bitmap(new FileInfo(imagen).FullName),Scale);
                    Resources.Add(bp);
                }
                // FileInfo.Name yields the last path segment. That segment becomes the widget name
                // used in Value and as the container's Name.
                string widget = new FileInfo(widgetDir).Name;
                WidgetContainer wc = new WidgetContainer();
                wc.PaddingX = (int)(10 / Scale);
                wc.PaddingY = (int)(10 / Scale);
                wc.Name = widget;
                wc.checkbox.Text = widget;
                // Value is wrapped in commas above so that only whole names match. With Value
                // "Clock2", the search string ",Clock2," does not contain ",Clock,", so a widget
                // named Clock stays unticked.
                wc.checkbox.Value = (vs.IndexOf("," + widget + ",") >= 0).ToString();
                wc.delete.Clicked+=new System.Windows.Forms.MouseEventHandler(delete_Clicked);                
                wc.config.Clicked += new System.Windows.Forms.MouseEventHandler(config_Clicked);                                
                if (bp != null) // check if a preview picture is available
                {
                    ThrottleControls.Controls.TLButton pic = new ThrottleControls.Controls.TLButton();
                    pic.Picture = bp;
                    wc.Add(pic);
                }
                widgets.Add(wc);
            }
            // sort widgets
            widgets.Sort(new WCComparer());
            // add widgets to panel
            foreach (WidgetContainer wc in widgets)
            {
                // Rows are added in WCComparer order, so UpdateValue later lists ticked widgets in
                // the same order.
                MainPanel.Add(wc);
            }
        }

        /// <summary>
        /// To host a dynamic amount of controls
        /// </summary>
        void tlhp_Resized(object sender, EventArgs e)
        {
            ThrottleControls.Controls.TLContainer c = sender as ThrottleControls.Controls.TLContainer;
            // Integer division splits the inner width evenly. For width 240, PaddingX 10 and two
            // inputs, each gets (240 - 20) / 2 = 110.
            int width =  (c.Width - c.PaddingX * 2) / c.Controls.Count;
            foreach (ThrottleControls.Controls.TLControl tl in c.Controls)
            {
                tl.Width = width;
            }
        }

        public delegate void ClickListener(string widget);

        /// <summary>
        /// Raised with the widget name when a settings button is clicked; config_Clicked records
        /// the name in Configured and raises this, and does nothing more.
        /// </summary>
        public event ClickListener ConfigLauncher;
        
        /// <summary>
        /// Handles event Click on all TLControl (Settings)
        /// </summary>
        void config_Clicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (sender == null) return;
            // With no handler attached, the click is ignored and the name is not added to
            // Configured.
            if (ConfigLauncher == null) return;
            WidgetContainer wc = (sender as ThrottleControls.Controls.TLControl).Tag as WidgetContainer;
            Configured.Add(wc.Name);
            ConfigLauncher(wc.Name);
        }

        /// <summary>
        /// Handles event Click on all TLControl (Delete)
        /// </summary>
        void delete_Clicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (sender == null) return;
            WidgetContainer wc = (sender as ThrottleControls.Controls.TLControl).Tag as WidgetContainer;
            DialogResult resultado = MessageBox.Show("Do you want to permanently remove the widget "+wc.Name+"?", "Delete widget", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (DialogResult.Yes != resultado) return;
            wc.checkbox.Value = "false";
            // Deletes the folder recursively, under WidgetsPath only. A failure is shown to the
            // user and logged, and the row is still removed from the panel below.
            try { new DirectoryInfo(WidgetsPath + "\\" + wc.Name).Delete(true); }
            catch (Exception ex) { MessageBox.Show("Error. Widget could not be deleted."); System.Diagnostics.Debug.WriteLine("" + ex); }
            // remove widget container from view
            MainPanel.Controls.Remove(wc);
            MainPanel.Compact();
            Refresh();
        }

        public void UpdateValue()
        {
            // Rebuilds the list from scratch in panel order. Ticked Clock and Weather give
            // ",Clock,Weather", and the leading comma is then cut to give "Clock,Weather"; with
            // nothing ticked, Value stays empty.
            Value = "";
            foreach (ThrottleControls.Controls.TLControl c in MainPanel.Controls)
            {
                // Skips the add-buttons strip, which is not a widget row.
                if (!(c is WidgetContainer)) continue;
                WidgetContainer wc = c as WidgetContainer;
                // The tick box holds its state as text such as "True" or "false", and bool.Parse
                // accepts either case.
                if (bool.Parse(wc.checkbox.Value)) // checkbox
                {
                    Value = Value + "," + (c).Name;
                }
            }
            if(Value.Length>0) Value = Value.Substring(1);
        }

        /// <summary>
        /// Release resources
        /// </summary>
        private void WidgetManager_Closed(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Widget manager closed. Freeing resources.");
            // This handler runs on Closing after both OK and Cancel, so Value is refreshed either
            // way and the caller must check DialogResult before using it.
            UpdateValue();
            foreach (IDisposable i in Resources)
            {
                i.Dispose();
            }
            Resources.Clear();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Handles event Click on TLAdvancedInput (Add Application)
        /// </summary>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            AppChooser ac = new AppChooser("all", true);
            ac.ShowDialog();
            // Nothing is written unless the chooser returned OK with at least one application.
            if (ac.Result.Count > 0 && ac.DialogResult == DialogResult.OK)
            {
                foreach (ThrottleLibrary.Componentes.AppDB.App a in ac.Result)
                {
                    // include widget.xml
                    XmlDocument xmldoc = new XmlDocument();
                    XmlNode node = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    xmldoc.AppendChild(node);
                    XmlElement rootNode = xmldoc.CreateElement("panel");                
                    // Each chosen application gets its own folder and widget.xml, named ShortCut_
                    // plus the application name. Choosing the same application again overwrites
                    // the earlier file.
                    string widgetName = "ShortCut_" + a.GetName();
                    rootNode.SetAttribute("name", widgetName);
                    xmldoc.AppendChild(rootNode);
                    // The app name is concatenated into raw XML, escaped so that a quote, ampersand
                    // or angle bracket in it stays text.
                    string widget = "<configuration name=\"" + SecurityElement.Escape(widgetName) + "\" description=\"Widget to " + SecurityElement.Escape(widgetName) + " \" minthrottleversion=\"1.0\" comments=\"This is a custom shortcut widget you can change whether to show the text\" createdby=\"You :)\">"+
                    "<variables>"+
                    "<var name=\"Separator\" description=\"#L:Configuration#\" default=\"\" type=\"separator\" />" +
                    "<var name=\"Title\" description=\"#L:Title#\" default=\"" + SecurityElement.Escape(a.GetName()) + "\" type=\"string\" />" +
                    "<var name=\"ShowText\" description=\"#L:Show text#\" default=\"true\" type=\"boolean\" /></variables></configuration>";
                    // InnerXml parses the string into the panel's first child, a configuration
                    // that declares the Title and ShowText variables.
                    rootNode.InnerXml = widget;
                    XmlElement ap = a.GetXML(xmldoc, 0, 0);
                    // The application element's name and showtext attributes become
                    // #@widget.Variable# references to the variables declared above.
                    ap.SetAttribute("name", "#@"+widgetName+".Title#");
                    ap.SetAttribute("showtext", "#@" + widgetName + ".ShowText#");
                    rootNode.AppendChild(ap);
                    Directory.CreateDirectory(WidgetsPath + "\\" + widgetName);
                    // A save failure is only written to the debug log, and the loop goes on with
                    // the next application.
                    try { xmldoc.Save(WidgetsPath + "\\" + widgetName + "\\widget.xml"); }
                    catch (Exception ex) { System.Diagnostics.Debug.WriteLine("Error creating widget for " + widgetName + ": " + ex); } 
                }
                // Reloads the whole panel so the new widgets show up, keeping the ticks made so far.
                UpdateValue();
                WidgetManager_Load(null, null);
            }
            // The chooser is disposed whatever the user chose.
            ac.Dispose();
        }

        /// <summary>
        /// Handles event Click on TLAdvancedInput (Add Contact)
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {
            ChooseContactDialog ccd = new ChooseContactDialog();
            if (ccd.ShowDialog() == DialogResult.OK)
            {
                // The same dialog is shown again in property-only mode, limited to phone numbers,
                // to pick which number of the chosen contact to use.
                ccd.ChoosePropertyOnly = true;
                ccd.RequiredProperties = new ContactProperty[] { ContactProperty.AllPhone };
                if (ccd.ShowDialog() == DialogResult.OK)
                {
                    Contact co = ccd.SelectedContact;
                    string property = ccd.SelectedPropertyValue;
                    string name = co.ToString() + "-"+property;                    
                    // Commas are replaced because Value separates widget names with commas, and
                    // this name becomes both a folder name and an entry in Value.
                    name = name.Replace(',', '_');
                    Directory.CreateDirectory(WidgetsPath + "\\Contact-"+name);
                    XmlDocument xmldoc = new XmlDocument();
                    XmlNode node = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    xmldoc.AppendChild(node);
                    XmlElement rootNode = xmldoc.CreateElement("panel");
                    rootNode.SetAttribute("name", "Contact-" + name);
                    xmldoc.AppendChild(rootNode);
                    string icon = "";
                    icon += "<configuration name=\"Contact-"+SecurityElement.Escape(name)+"\" description=\"Widget for "+SecurityElement.Escape(co.ToString())+" \" minthrottleversion=\"1.0\" comments=\"This is a custom contact widget you can change the size of the picture and show or hide the text\" createdby=\"You :)\">" +
                    "<variables>" +
                    "<var name=\"Seaparator\" description=\"#L:Configuration#\" default=\"\" type=\"separator\" />" +
                    "<var name=\"ShowText\" description=\"#L:Show text#\" default=\"true\" type=\"boolean\" />" +
                    "<var name=\"Width\" description=\"#L:Width#\" default=\"60\" type=\"integer(20,200)\" />" +
                    "<var name=\"Height\" description=\"#L:Height#\" default=\"60\" type=\"integer(20,200)\" />" +
                    "</variables></configuration>";
                    // The icon path joins, with colons, the contact's ItemId and the Width and
                    // Height variable references. The click event runs :Call with the chosen phone
                    // number.
                    icon += "<icon name=\"" + SecurityElement.Escape(co.ToString()) + "\" path=\":Contact:" + co.ItemId + ":#@Contact-" + SecurityElement.Escape(name) + ".Width#:#@Contact-" + SecurityElement.Escape(name) + ".Height#\" showtext=\"#@Contact-" + SecurityElement.Escape(name) + ".ShowText#\">";
                    icon += "<event type=\"Click\"><action execute=\":Call\" parameters=\"" + SecurityElement.Escape(property) + "\" /></event>";
                    icon += "</icon>";
                    rootNode.InnerXml = icon;
                    // Unlike the application shortcuts, an exception from this save is not caught.
                    xmldoc.Save(WidgetsPath + "\\Contact-" + name + "\\widget.xml");
                    UpdateValue();
                    WidgetManager_Load(null, null);
                }
            }
        }

        class WCComparer : IComparer<WidgetContainer>
        {
            public int Compare(WidgetContainer x, WidgetContainer y)
            {
                // Orders rows by widget name using the culture-sensitive String.CompareTo.
                return x.Name.CompareTo(y.Name);
            }
        }

        public static string WidgetsPath
        {
            get
            {
                // The result ends in a backslash, so the paths built from it contain a double
                // backslash.
                string widgetsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Built from the folder of the running assembly, not from configPath.
                widgetsPath += "\\Widgets\\";
                return widgetsPath;
            }
        }

        private static Bitmap ScaleImage(Bitmap bm, float scale)
        {
            // Dimensions are divided by scale and truncated: a 48 by 48 image becomes 24 by 24
            // with scale 2, and 96 by 96 with scale 0.5.
            Bitmap small = new Bitmap((int)(bm.Width / scale), (int)(bm.Height / scale));
            Graphics g = Graphics.FromImage(small);
            g.DrawImage(bm, new Rectangle(0, 0, small.Width, small.Height), new Rectangle(0, 0, bm.Width, bm.Height), GraphicsUnit.Pixel);
            g.Dispose();
            // The source bitmap is disposed here, so callers must use only the returned copy
            // afterwards.
            bm.Dispose();
            return small;
        }

    }

}
