/*
 * Shows a dialog that lists theme folders from the ThrottleLauncher setups directory under Program
 * Files. It looks on the root file system and on each top-level directory flagged Temporary, with
 * one drop-down panel per location. Each folder becomes a ThemeContainer row: the row's Name holds
 * the folder path, and its checkbox and buttons carry the row in Tag. th_Changed makes the
 * checkboxes a single choice, tracked in selected, and on close UpdateValue copies the chosen path
 * into Value. The settings button passes the path to ConfigLauncher subscribers, and delete
 * removes the folder from disk and its row from the panel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using ThrottleControls;
using ThrottleControls.Drawing;
using ThrottleControls.Controls;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace ThrottleLibrary.Conf
{
    public class ThemeManager : TLDialog
    {
        /// <summary>
        /// The argument is the full path of the theme folder whose settings button was pressed.
        /// </summary>
        public delegate void ClickListener(string widget);
        /// <summary>
        /// Shared button pictures, scaled once by the first ThemeManager constructor and reused by
        /// every row; they are not among the images disposed on close.
        /// </summary>
        public static Bitmap delete=null;
        public static Bitmap settings = null;
        /// <summary>
        /// One row per theme folder: a strip with checkbox, settings and delete buttons, and below
        /// it an optional preview picture added by WidgetManager_Load.
        /// </summary>
        private class ThemeContainer : TLVerticalPanel
        {
            public TLCheckBox checkbox = new TLCheckBox();
            public TLButton delete = new TLButton();
            public TLButton config = new TLButton();
            public ThemeContainer()
            {
                TLHorizontalPanel horizontal = new TLHorizontalPanel();
                this.Add(horizontal);
                horizontal.Add(this.checkbox);
                horizontal.Add(this.config);
                horizontal.Add(this.delete);
                // Each child points back to its row, so handlers reach the row, its path and its
                // panel from the sender alone.
                this.checkbox.Tag = this;
                this.config.Tag = this;
                this.delete.Tag = this;
                this.config.Picture = settings;
                this.delete.Picture = ThemeManager.delete;
                this.Resized += new EventHandler(WidgetContainer_Resized);
            }

            void WidgetContainer_Resized(object sender, EventArgs e)
            {
                // The checkbox takes whatever width is left after both buttons and twice PaddingY.
                this.checkbox.Width = Width - this.config.Width - this.delete.Width-2*this.PaddingY;
            }
        }

        /// <summary>
        /// Wrapper over the Windows CE shell call that resolves special folder paths; this class
        /// uses only CSIDL_PROGRAM_FILES.
        /// </summary>
        private class PlatformAPIs
        {
            public const int CSIDL_DESKTOP = 0;
            public const int CSIDL_FAVORITES = 6;
            public const int CSIDL_FONTS = 20;
            public const int CSIDL_PERSONAL = 5;
            public const int CSIDL_PROGRAM_FILES = 38;
            public const int CSIDL_PROGRAMS = 2;
            public const int CSIDL_STARTUP = 7;
            public const int CSIDL_WINDOWS = 36;

            [DllImport("coredll.dll", EntryPoint="SHGetSpecialFolderPath")]
            private extern static int SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, int fCreate);

            /// <summary>
            /// Fills a 255-character buffer. An fCreate of 0 does not create the folder, and the
            /// call's return code is ignored, so the caller gets whatever the buffer holds.
            /// </summary>
            public static string getPath(int folderCSIDL)// this works with folder locations
            {
                StringBuilder path = new StringBuilder(255);
                ThemeManager.PlatformAPIs.SHGetSpecialFolderPath(IntPtr.Zero, path, folderCSIDL, 0);
                return path.ToString();
            }
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

        /// <summary>
        /// Backing delegate for ConfigLauncher; config_Clicked calls it only when someone has
        /// subscribed.
        /// </summary>
        ClickListener n = null;

        public event ClickListener ConfigLauncher
        {
            add { n += value; }
            remove { n -= value; }
        }
        #region Disposed
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            this.menuItem1.Text = "OK";
            this.menuItem1.Click += new System.EventHandler(this.OK_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Cancel";
            this.menuItem2.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // WidgetManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "WidgetManager";
            this.Text = "Widget Manager";
            this.Closed += new System.EventHandler(this.WidgetManager_Closed);
            this.Load += new System.EventHandler(this.WidgetManager_Load);
            this.ResumeLayout(false);

        }
       
        #endregion

        /// <summary>
        /// Windows folder next to the running assembly, ending in a backslash so file names can be
        /// appended directly.
        /// </summary>
        public static string WidgetsPath
        {
            get
            {
                string widgetsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                widgetsPath += @"\Widgets\";
                return widgetsPath;
            }
        }
 /// <summary>
 /// Divides both sides by scale: 300x150 with scale 1.5 gives 200x100. The source bitmap is
 /// disposed, so callers use only the returned one.
 /// </summary>
 private static Bitmap ScaleImage(Bitmap bm, float scale)
        {
            Bitmap scaled = new Bitmap((int)(bm.Width / scale), (int)(bm.Height / scale));
            Graphics g = Graphics.FromImage(scaled);
            g.DrawImage(bm, new Rectangle(0, 0, scaled.Width, scaled.Height), new Rectangle(0, 0, bm.Width, bm.Height), GraphicsUnit.Pixel);
            g.Dispose();
            bm.Dispose();
            return scaled;
        }
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// On input, a folder path that preselects the matching row; after closing, the checked
        /// row's path, or empty if none is checked.
        /// </summary>
        public string Value = "";
        /// <summary>
        /// Paths whose settings were opened, in click order, duplicates included.
        /// </summary>
        public List<string> Configured = new List<string>();
        private List<Image> imgs = new List<Image>();
        private TLControl selected = null;
        public ThemeManager(string value) : base()
        {
            // Pixel sizes are divided by TLRenderer.Scale throughout; with Scale 2 this padding
            // becomes 5.
            MainPanel.PaddingX = (int)(10 / TLRenderer.Scale);
            MainPanel.PaddingY = (int)(10 / TLRenderer.Scale);
            if (delete == null)
            {
                delete = ScaleImage(Utils.Recursos.delete, TLRenderer.Scale);
                settings = ScaleImage(Utils.Recursos.settings, TLRenderer.Scale);
            }
            // Stays OK unless the Cancel menu item changes it.
            this.DialogResult = DialogResult.OK;
            if (value != null) this.Value = value;
            InitializeComponent();
        }

       
        private void WidgetManager_Load(object sender, EventArgs e)
        {
            this.MainPanel.Controls.Clear();
            string folderName = "";
            folderName = PlatformAPIs.getPath(PlatformAPIs.CSIDL_PROGRAM_FILES);
            folderName+="\\ThrottleLauncher";

            folderName += "\\setups";

            List<string> storages = new List<string>();
            // The empty entry stands for the root file system, and sorting puts it first, so its
            // panel comes before the others.
            storages.Add("");
            storages.AddRange(Directory.GetDirectories("\\"));
            storages.Sort();
            DirectoryInfo thDir = null;
            foreach (string storage in storages)
            {
                thDir = null;
                try
                {
                    // A failure here is only logged; thDir stays null and this location is
                    // skipped.
                    thDir = new DirectoryInfo(storage + folderName);

                }
                catch (Exception ex)
                {
                    Debug.WriteLine(storage + folderName + " not found" + ex, "Exception");
                }
                if (thDir != null && thDir.Exists)
                {
                    // The root is always listed, other top-level directories only if marked
                    // Temporary; the label drops the leading backslash.
                    if (storage == "" || (new DirectoryInfo(storage).Attributes & FileAttributes.Temporary) == FileAttributes.Temporary)
                    {
                        TLDropDownPanel folder = new TLDropDownPanel();
                        folder.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 11, System.Drawing.FontStyle.Bold);
                        folder.PaddingY = (int)(10 / TLRenderer.Scale);
                        folder.MarginY = (int)(10 / TLRenderer.Scale);
                        folder.Text = storage == "" ? "ThrottleLauncher" : storage.Substring(1);
                        this.MainPanel.Add(folder);
                        Debug.WriteLine(storage + folderName + " found. Loading subfolders....");
                        FileSystemInfo[] files = thDir.GetFileSystemInfos();
                        List<string> folders = new List<string>();
                        // Only subdirectories count as themes; loose files are ignored.
                        foreach (FileSystemInfo f in files)
                        {
                            if ((f.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                            {
                                folders.Add(f.Name);
                            }
                        }
                        folders.Sort();
                        int cont = 0;
                        foreach (string folderwidget in folders)
                        {
                            ThemeContainer wc = new ThemeContainer();
                            wc.checkbox.Text = folderwidget;
                            wc.Tag = folder;
                            wc.Name = thDir.FullName + "\\" + folderwidget;
                            // The handler is attached before the preset below, so presetting the
                            // saved theme passes through th_Changed if setting Value raises
                            // Changed.
                            wc.checkbox.Changed+=new EventHandler(th_Changed);
                            if (Value==wc.Name) {
                                wc.checkbox.Value = "True";
                            }
                            wc.delete.Clicked += new MouseEventHandler(delete_Clicked);
                            wc.config.Clicked += new MouseEventHandler(config_Clicked);
                            string picture = thDir.FullName + "\\" + folderwidget + "\\preview.jpg";
                            Image up = null;
                            if (File.Exists(picture))
                            {
                                Bitmap pictureci = new Bitmap(new FileInfo(picture).FullName);

                                // Picks a scale that makes the preview 100/TLRenderer.Scale pixels
                                // wide and keeps the aspect ratio. With Scale 1, a 400x300 file
                                // gives scale 4 and a 100x75 image; ScaleImage also disposes
                                // pictureci.
                                float scale = pictureci.Width / (100.0f / TLRenderer.Scale);
                                up = ScaleImage(pictureci, scale);
                            }
                            if (up!=null)
                            {
                                TLButton pic = new TLButton();

                                pic.Picture = up;
                                wc.Add(pic);
                                imgs.Add(up);
                            }
                            folder.Add(wc);
                            // Separators go only between rows: three folders give row, separator,
                            // row, separator, row.
                            if (++cont != folders.Count)
                            {
                                folder.Add(new TLSeparator());
                            }
                        }
                    }
                }
            }



        }

        /// <summary>
        /// Turns all checkboxes, across every panel, into one choice. Changed is unhooked around
        /// each programmatic Value change so that change does not re-enter this method.
        /// </summary>
        void th_Changed(object sender, EventArgs e)
        {
            if (selected != null)
            {
                selected.Changed -= new EventHandler(th_Changed);
                selected.Value = "false";
                selected.Changed += new EventHandler(th_Changed);
            }
            selected = sender as TLControl;
            // If the box was just unchecked, it is set back to True, so clicking a checked box
            // leaves it checked.
            if (bool.Parse(selected.Value)==false)
            {

                selected.Changed -= new EventHandler(th_Changed);
                selected.Value = "True";
                selected.Changed += new EventHandler(th_Changed);

            }
            
        }

      

        void config_Clicked(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                if (n != null)
                {
                    // The sender's Tag is its row, whose Name is the folder path.
                    ThemeContainer selected = (sender as TLControl).Tag as TLControl as ThemeContainer;
                    this.Configured.Add(selected.Name);
                    n(selected.Name);
                }
            }
        }

        void delete_Clicked(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ThemeContainer ci = (sender as TLControl).Tag as TLControl as ThemeContainer;
                DialogResult walkingThrough = MessageBox.Show("Do you want to permanently remove the theme " + ci.checkbox.Text + "?", "Delete widget", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (DialogResult.Yes == walkingThrough)
                {
                    // Clears the check mark before the folder is deleted from disk, without th_Changed,
                    // so the selection stays on a theme that still exists.
                    ci.checkbox.Changed -= new EventHandler(th_Changed);
                    ci.checkbox.Value="false";
                    if (selected == ci.checkbox) selected = null;
                    DirectoryInfo di = new DirectoryInfo(ci.Name);
                    // If this throws, the row stays listed but its checkbox is already cleared.
                    di.Delete(true);
                    TLContainer folder = ci.Tag as TLControl as TLContainer;
                    // Removes one separator next to the row so separators stay only between rows.
                    // Starting from A, sep, B, sep, C: deleting B (index 2) drops Controls[2];
                    // deleting C (index 4) takes the else branch and drops Controls[3]; deleting A
                    // drops the separator now at index 0.
                    int index = folder.Controls.IndexOf(ci);
                    folder.Controls.Remove(ci);
                    if (index+1 < folder.Controls.Count && folder.Controls[index] as TLSeparator!=null)
                    {
                        folder.Controls.Remove(folder.Controls[index]);
                    }
                    else
                    {
                        if (index!=0 && folder.Controls[index-1] as TLSeparator!=null)
                        {
                            folder.Controls.Remove(folder.Controls[index - 1]);
                        }
                    }
                    folder.Compact();
                    // A location panel left without rows is removed from the dialog.
                    if (folder.Controls.Count<=0)
                    {
                        MainPanel.Controls.Remove(folder);
                        MainPanel.Compact();
                    }
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// The selected checkbox's Tag is its row, and the row's Name is the folder path; Value is
        /// empty when nothing is selected.
        /// </summary>
        public void UpdateValue()
        {
            Value = "";
            if (selected != null)
            {
                Value = (selected.Tag as TLControl).Name.ToString();
            }
        }
        /// <summary>
        /// Runs on every close, whether OK or Cancel, so Value is refreshed either way; preview
        /// bitmaps are released first.
        /// </summary>
        private void WidgetManager_Closed(object sender, EventArgs e)
        {
            foreach (Image img in imgs)
            {
                img.Dispose();
            }
            UpdateValue();
        }
       
        /// <summary>
        /// Wired to the Cancel menu item.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {

            DialogResult = DialogResult.Cancel;
            Close();

        }



        /// <summary>
        /// Only sets the result; Value is taken later in WidgetManager_Closed.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }

}
