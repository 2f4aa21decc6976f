/*
 * A modal file picker form that browses the device file system. The current folder lives in
 * currentPath. Every kind of navigation changes it and then calls UpdateControls, which rebuilds
 * the list and then the path combo box: activating a list item, picking a level in the combo box,
 * the Up menu, or typing a path. Choosing an entry stores its full path in FileName and closes
 * with DialogResult.OK, and Cancel closes with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ThrottleConfig {
    /// <summary>
    /// Summary description for OpenFileDialog.
    /// </summary>
    public class OpenFileDialog : System.Windows.Forms.Form {
        #region Constants

        /// <summary>
        /// Shown in the path combo box for the empty first part of a split path, and assigned by
        /// UpdateList when the path is empty.
        /// </summary>
        private const string ROOT = "\\";
        /// <summary>
        /// Text of the list item that goes up one level; the activate and Ok handlers recognize it
        /// by this text.
        /// </summary>
        private const string GOBACK = "..";

        #endregion Constants

        #region Enums

        /// <summary>
        /// Values are indexes into FileSystemIcons, whose four images are added in this order in
        /// InitializeComponent.
        /// </summary>
        private enum FileSystemIcon {
            File = 0,
            Directory = 1,
            StorageCard = 2,
            Back = 3
        }

        /// <summary>
        /// Stored in each list item's Tag; the back item has no Tag.
        /// </summary>
        private enum FileSystemKind {
            File = 1,
            Directory = 2,
            StorageCard = 3
        }

        #endregion Enums

        #region Constructors

        public OpenFileDialog() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #endregion Constructors

        #region CLR

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion CLR

        #region Windows Form Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ListView fileListView;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox PathSelectorComboBox;
        private System.Windows.Forms.ImageList FileSystemIcons;
        /// <summary>
        /// menuItem1 is the Actions menu holding menuItem3 (Up) and menuItem4 (Ok); menuItem2 is
        /// Cancel.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenFileDialog));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.fileListView = new System.Windows.Forms.ListView();
            this.FileSystemIcons = new System.Windows.Forms.ImageList();
            this.label1 = new System.Windows.Forms.Label();
            this.PathSelectorComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.menuItem3);
            this.menuItem1.MenuItems.Add(this.menuItem4);
            this.menuItem1.Text = "Actions";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Up";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Ok";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Cancel";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBox1.Location = new System.Drawing.Point(0, 243);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(240, 25);
            this.textBox1.TabIndex = 3;
            this.textBox1.Visible = false;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // fileListView
            // 
            this.fileListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileListView.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.fileListView.Location = new System.Drawing.Point(0, 26);
            this.fileListView.Name = "fileListView";
            this.fileListView.Size = new System.Drawing.Size(240, 197);
            this.fileListView.SmallImageList = this.FileSystemIcons;
            this.fileListView.TabIndex = 4;
            this.fileListView.View = System.Windows.Forms.View.SmallIcon;
            this.fileListView.ItemActivate += new System.EventHandler(this.fileListView_ItemActivate);
            // 
            // FileSystemIcons
            // 
            this.FileSystemIcons.ImageSize = new System.Drawing.Size(32, 32);
            this.FileSystemIcons.Images.Clear();
            this.FileSystemIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.FileSystemIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.FileSystemIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.FileSystemIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(0, 223);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 20);
            this.label1.Text = "File name:";
            this.label1.Visible = false;
            // 
            // PathSelectorComboBox
            // 
            this.PathSelectorComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.PathSelectorComboBox.Location = new System.Drawing.Point(0, 0);
            this.PathSelectorComboBox.Name = "PathSelectorComboBox";
            this.PathSelectorComboBox.Size = new System.Drawing.Size(240, 26);
            this.PathSelectorComboBox.TabIndex = 6;
            this.PathSelectorComboBox.SelectedIndexChanged += new System.EventHandler(this.PathSelectorComboBox_SelectedIndexChanged);
            // 
            // OpenFileDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.fileListView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.PathSelectorComboBox);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "OpenFileDialog";
            this.Text = "OpenFileDialog";
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer

        #region Methods

        /// <summary>
        /// The path always starts at the device's root, the folder that holds My Documents.
        /// UpdateList turns an empty path back into "\".
        /// </summary>
        private string currentPath = Path.GetDirectoryName(ThrottleLibrary.Util.PlatformAPIs.GetFolderPath(ThrottleLibrary.Util.PlatformAPIs.CSIDL_PERSONAL));
        /// <summary>
        /// True while UpdateControls runs, so the SelectedIndexChanged that UpdateSelector raises
        /// does not navigate again.
        /// </summary>
        private bool updating = false;
        //
        // pour le standard open file dialog
        private string filter = "*";
        /// <summary>
        /// Full path of the chosen entry, set just before the dialog closes with OK.
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// Shows the contents of the current directory when the dialog is loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            UpdateControls();
        }

        /// <summary>
        /// win open file dialog filter property
        /// </summary>
        public string Filter {
            get {
                return filter;
            }
            set {
                filter = value;
            }
        }
        /// <summary>
        /// Win open file dialog requirement FileName property
        /// </summary>
        public string FileName {
            get {
                return fileName;
            }
            set {
                fileName = value;
            }
        }

        /// <summary>
        /// Fills the path selector with the parts of the current path.
        /// </summary>

        private void UpdateSelector() {
            PathSelectorComboBox.Items.Clear();
            // For \My Documents\Foo the parts are an empty string, My Documents and Foo, shown as
            // \, My Documents, Foo with Foo selected; for \ alone the split yields two empty
            // parts, so \ appears twice and the second is selected.
            string[] parts = currentPath.Split(Path.DirectorySeparatorChar);
            foreach (string part in parts) {
                if (part == string.Empty)
                    PathSelectorComboBox.Items.Add(ROOT);
                else
                    PathSelectorComboBox.Items.Add(part);
            }
            PathSelectorComboBox.SelectedIndex = parts.Length - 1;
        }

        /// <summary>
        /// Populating dialog control views with currentPath-related files.
        /// </summary>
        private void UpdateList() {
            fileListView.SuspendLayout();
            fileListView.Items.Clear();
            
            // add a backcap
            if (currentPath == string.Empty) currentPath = ROOT;
            // The root gets no .. item.
            if (currentPath != @"\") {
                ListViewItem back = new ListViewItem(GOBACK);
                back.ImageIndex = (int)FileSystemIcon.Back;
                fileListView.Items.Add(back);
            }

            // Directories are listed before files; FileInfo is used here only to read the
            // directory's attributes.
            foreach (string directory in Directory.GetDirectories(currentPath)) {
                ListViewItem item = new ListViewItem(Path.GetFileName(directory));
                System.IO.FileInfo info = new FileInfo(directory);
                FileSystemKind directoryKind = GetKindFor(info);
                switch (directoryKind) {
                    case FileSystemKind.StorageCard:
                        item.ImageIndex = (int)FileSystemIcon.StorageCard; break;
                    case FileSystemKind.Directory:
                        item.ImageIndex = (int)FileSystemIcon.Directory; break;
                }
                // The kind in Tag tells fileListView_ItemActivate that this entry is not a file.
                item.Tag = directoryKind;
                fileListView.Items.Add(item);
            }

            // Filter holds comma-separated patterns, such as *.txt,*.log, each passed separately
            // to Directory.GetFiles, so a file matching two patterns is listed twice.
            foreach (string eachFilter in filter.Split(',')) {
                foreach (string file in Directory.GetFiles(currentPath, eachFilter)) {
                    ListViewItem item = new ListViewItem(Path.GetFileName(file));
                    System.IO.FileInfo info = new FileInfo(file);
                    item.ImageIndex = (int)FileSystemIcon.File;
                    item.Tag = FileSystemKind.File;
                    fileListView.Items.Add(item);
                }
            }
            fileListView.ResumeLayout();
        }

        /// <summary>
        /// Get the kink of a FileSystemInfo object, because TemporaryFolder could also mean it is a storage card.
        /// </summary>
        /// <param name="info">File Information of the file/dir you'd like this function to return here kind for.</param>
        /// <returns>The right kind of FileSystemInfo object.</returns>
        private FileSystemKind GetKindFor(FileSystemInfo info) {
            // Checked before the plain Directory test, which would otherwise also match a storage
            // card.
            if ((info.Attributes & (FileAttributes.Directory | FileAttributes.Temporary)) == (FileAttributes.Directory | FileAttributes.Temporary))
                return FileSystemKind.StorageCard;
            if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                return FileSystemKind.Directory;
            return FileSystemKind.File;
        }
        #endregion Methods

        #region Event Handling

        /// <summary>
        /// An item has been selected (action required also).
        /// </summary>
        private void fileListView_ItemActivate(object sender, EventArgs e) {
            ListView lv = sender as ListView;
            if (lv != null && lv.SelectedIndices.Count > 0) {
                ListViewItem item = lv.Items[lv.SelectedIndices[0]];
                // The .. item has no Tag, so the nullable cast gives null, which differs from File
                // and takes the directory branch. Going back drops the last name and its
                // separator: \My Documents\Foo becomes \My Documents, and \My Documents becomes an
                // empty string that UpdateList turns into \.
                string text = item.Text;
                {
                    // Selected a directory?
                    if (item.Tag as FileSystemKind? != FileSystemKind.File) {
                        // go back one dir level?
                        if (text == GOBACK)
                            currentPath = currentPath.Substring(0, currentPath.Length - Path.GetFileName(currentPath).Length - 1);
                        // no. Go down one dir level
                        else
                            currentPath = Path.Combine(currentPath, text);
                        // Update state
                        UpdateControls();
                    }
                    else { // Selected a file
                        // Activating a file returns its full path and closes with OK.
                        fileName = Path.Combine(currentPath, text);
                        EndOk();
                    }
                }
            }
        }

        /// <summary>
        /// Path selector (popup) index changed => let's chdir to the right directory
        /// according the current selection.
        /// </summary>
        private void PathSelectorComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (!updating) {
                currentPath = string.Empty;
                // Rebuilds the path from the first item through the selected one: picking index 1
                // of \, My Documents, Foo combines \ and My Documents into \My Documents.
                for (int i = 0; i <= (sender as ComboBox).SelectedIndex; i++)
                    currentPath = Path.Combine(currentPath, PathSelectorComboBox.Items[i].ToString());
                UpdateControls();
            }
        }

        /// <summary>
        /// Avoid recursion because of events.
        /// </summary>
        private void UpdateControls() {
            if (updating)
                return;
            updating = true;
            try {
                // show waiting cursor
                Cursor.Current = Cursors.WaitCursor;
                // UpdateList runs first because it turns an empty path into \ before
                // UpdateSelector splits it.
                UpdateList();
                UpdateSelector();
            }
            finally {
                // The flag and cursor are reset even when listing throws, as
                // Directory.GetDirectories does for a missing folder; the exception still reaches
                // the caller.
                updating = false;
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion Event Handling

        private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
            if (e.KeyChar == '\r') {
                // Only Enter acts, and any exception while resolving the typed text is swallowed,
                // leaving the dialog open.
                try {
                    string s = textBox1.Text.Trim();
                    // Text not starting with \ is taken relative to the current folder.
                    if (!s.StartsWith(@"\")) {
                        s = Path.Combine(currentPath, s);
                    }
                    FileInfo fi = new System.IO.FileInfo(s);
                    // A directory becomes the new current folder; anything else is returned as
                    // FileName.
                    if ((fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory) {
                        currentPath = fi.FullName;
                        UpdateControls();
                    }
                    else {
                        fileName = s;
                        EndOk();
                    }
                }
                catch { }
            }
        }

        private void EndOk() {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Clicking Actions itself does nothing; its Up and Ok entries carry the actions.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e) {
        }

        private void menuItem2_Click(object sender, System.EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void menuItem3_Click(object sender, System.EventArgs e) {
            // Up does nothing at the root or on an empty path; otherwise it trims the last name
            // the same way as the .. item.
            if (currentPath.Length == 0 || currentPath == @"\")
                return;
            currentPath = currentPath.Substring(0, currentPath.Length - Path.GetFileName(currentPath).Length - 1);
            // Update state
            UpdateControls();
        }

        private void menuItem4_Click(object sender, System.EventArgs e) {
            ListView lv = fileListView;
            if (lv != null && lv.SelectedIndices.Count > 0) {
                ListViewItem item = lv.Items[lv.SelectedIndices[0]];
                string text = item.Text;
                // Any selected entry other than .., file or directory, becomes FileName, and
                // currentPath is moved to it before closing.
                if (text != GOBACK) {
                    currentPath = Path.Combine(currentPath, text);
                    fileName = currentPath;
                    EndOk();
                }
            }
        }
    }
}
