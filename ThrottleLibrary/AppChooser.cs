/*
 * Shows a dialog that lists the apps of the "all" category, each as an icon plus a checkbox, below
 * a "New application" entry that opens an editor dialog. The constructor sizes the icon list and
 * calls LoadApps, which builds one AppEntry per app and uses GetImage to load and cache each icon.
 * On Load, entries whose app is already in Result are checked. On Closed with OK, Result is
 * rebuilt from the checked entries, and then the images and event handlers are released. Without
 * multiselect, ae_Changed keeps at most one entry checked.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using ThrottleControls;
using ThrottleControls.Controls;
using ThrottleLibrary.Componentes.AppDB;
using ThrottleLibrary.Util;

namespace ThrottleLibrary {

	//----------------------------------------------------------------------------+
	//                                                                            |
	// Dialog that allow the user to choose an application                        |
	//                                                                            |
	//----------------------------------------------------------------------------+
	public class AppChooser : TLDialog, Editar_Nueva_Listener {
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private ImageList CategorieIcons;
		public string cat;

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.CategorieIcons = new System.Windows.Forms.ImageList();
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
			this.menuItem1.Click+=new EventHandler(menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Cancel";
			this.menuItem2.Click+=new EventHandler(Cancel_Click);
			// 
			// CategorieIcons
			// 
			this.CategorieIcons.ImageSize=new System.Drawing.Size(64,64);
			// 
			// AppChooser
			// 
			this.AutoScaleDimensions=new System.Drawing.SizeF(96F,96F);
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll=true;
			this.ClientSize=new System.Drawing.Size(240,268);
			this.Menu=this.mainMenu1;
			this.MinimizeBox=false;
			this.Name="AppChooser";
			this.Text="App Chooser";
			this.ResumeLayout(false);

		}
		#endregion


		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Maps an icon path or executable path to its index in CategorieIcons, so apps sharing an
		/// image add it to the list only once.
		/// </summary>
		Hashtable htImages = new Hashtable();
		/// <summary>
		/// A caller may fill this before the dialog loads to precheck entries; after an OK close it
		/// holds the checked apps in panel order.
		/// </summary>
		public List<App> Result = new List<App>();
		public List<IDisposable> Resources = new List<IDisposable>(); //the dlg is database independant, so we must know what resources to free..

		//----------------------------------------------------------------------------+
		//                                                                            |
		// Multi:                                                                     |
		//----------------------------------------------------------------------------+
		bool multi = false;

		public AppChooser( string cat ) : this(cat, false) { }
		AppEntry selected = null;
		/// <summary>
		/// DialogResult starts as OK, so any close other than Cancel_Click makes AppChooser_Closed
		/// rebuild Result.
		/// </summary>
		public AppChooser( string cat,bool multiselect) {
			multi = multiselect;
			DialogResult = DialogResult.OK;
			//
			// Required for Windows Form Designer support
			//
			this.cat = cat;
			InitializeComponent();

			Size s = new Size();
			// The icon size is divided by Scale, so with Scale 2 the 64x64 size becomes 32x32.
			s.Width=(int)(this.CategorieIcons.ImageSize.Width/Scale);
			s.Height=(int)(this.CategorieIcons.ImageSize.Height/Scale);
			this.CategorieIcons.ImageSize=s;

			this.Load+=new EventHandler(AppChooser_Load);

			// Runs after the ImageList is resized, so each image added in LoadApps takes the
			// scaled size.
			LoadApps(cat);
		}

		void AppChooser_Load( object sender,EventArgs e ) {
			// Closed is hooked only once the form loads, and AppChooser_Closed unhooks it again.
			this.Closed+=new EventHandler(AppChooser_Closed);
			
			//set as checked the already existing items
			foreach( TLControl c in MainPanel.Controls ) {
				// Checking happens at Load rather than in the constructor, so apps put into Result
				// after construction still show as checked.
				if( c.Tag is App && this.Result.Contains(c.Tag as App) ) {
					c.Value="True";
				}
			}
		}

		void AppChooser_Closed( object sender,EventArgs e ) {
			//get result
			try {
				// Result is rebuilt only on OK, so a Cancel leaves the caller's list unchanged.
				if( DialogResult == DialogResult.OK ) {
					Result.Clear();
					foreach( TLControl c in MainPanel.Controls ) {
						if( c.Value=="True" && c.Tag is App ) {
							Result.Add(c.Tag as App);
						}
					}
				}
			}catch( Exception ex ) {
				System.Diagnostics.Debug.WriteLine("error settings Dialog Result"+ex);
			}
			//Free Resources
			CategorieIcons.Dispose();
			foreach( IDisposable idis in Resources ) {
				idis.Dispose();
			}
			Resources.Clear();
			System.Diagnostics.Debug.WriteLine("Dialog closed. Resources freed");

			menuItem1.Click-=new EventHandler(menuItem1_Click);
			menuItem2.Click-=new EventHandler(Cancel_Click);

			//if i forget this the control doesnt get collected
			this.Load-=new EventHandler(AppChooser_Load);
			this.Closed-=new EventHandler(AppChooser_Closed);
		}

		/// <summary>
		/// Clears the panel and adds every entry again, including a new "New application" entry,
		/// while htImages keeps the cached indices so images are reused.
		/// </summary>
		public void LoadCategories() {
			this.MainPanel.Controls.Clear();
			LoadApps(cat);
		}

		private void tlai_Clicked( object sender,MouseEventArgs e ) {
			// The editor opens modally with this dialog as its owner.
			Editar_Nueva dlg = new Editar_Nueva(cat);
			dlg.Owner=this;
			dlg.ShowDialog();
		}

		/// <summary>
		/// Loads the image of the specified app on the icons ImageList and returns the index
		/// </summary>
		private int GetImage( App app ) {
			int imageindex = 0;
			// An app's own icon file takes priority; without one, the shell icon of its executable
			// is used.
			if( app.GetIconNoDef()!=null && app.GetIconNoDef().Length>0 ) {
				if( htImages.ContainsKey(app.GetIconNoDef()) ) {
					imageindex=(int)htImages[app.GetIconNoDef()];
				} else {
					Bitmap b = new Bitmap(app.GetIconNoDef());
					CategorieIcons.Images.Add(b);
					imageindex=CategorieIcons.Images.Count-1;
					htImages.Add(app.GetIconNoDef(),imageindex);
					Resources.Add(b);
				}
			} else {
				if( htImages.ContainsKey(app.GetExec()) ) {
					imageindex=(int)htImages[app.GetExec()];
				} else {
					Icon i = ThrottleLibrary.Util.ShellIcon.GetLargeIcon(app.GetExec());
					// The icon is drawn onto a white-cleared bitmap of its own size, so its
					// transparent areas come out white.
					Bitmap b = new Bitmap(i.Width,i.Height);
					Graphics g = Graphics.FromImage(b);
					g.Clear(Color.White);
					g.DrawIcon(i,0,0);
					g.Dispose();
					i.Dispose();
					CategorieIcons.Images.Add(b);
					imageindex=CategorieIcons.Images.Count-1;

					htImages.Add(app.GetExec(),imageindex);
					Resources.Add(b);
				}

			}
			return imageindex;
		}
		private void LoadApps( string cat ) {
			MainPanel.PaddingX=(int)(10.0f/Scale);
			TLAdvancedInput tlai = new TLAdvancedInput();
			tlai.Value="New application";
			tlai.Clicked+=new MouseEventHandler(tlai_Clicked);
			MainPanel.Add(tlai);

			try {
				// Only App objects become entries, and an exception ends the loop but keeps the
				// entries already added.
				foreach( object o in ((Category)AppDB.GetInstance().categories["all"]).GetOrderedAppList() ) {
					if( o is App ) {
						App app = (App)o;
						AppEntry ae = new AppEntry(CategorieIcons.Images[GetImage(app)],app.GetName());
						ae.PaddingX=(int)(6.0f/Scale);
						ae.Tag=app;
						ae.Changed+=new EventHandler(ae_Changed);
						MainPanel.Add(ae);
					}
				}
			} catch( Exception e ) {
				System.Diagnostics.Debug.WriteLine(""+e,"Exception");
			}
		}

		private void ae_Changed( object sender,EventArgs e ) {
			// Single selection: checking A sets selected to A; checking B then sets A to "false"
			// and selected to B; unchecking B leaves selected null.
			if( multi == false ) {
				if( selected!=null ) {
					selected.Value="false";
				}
				selected=sender as AppEntry;
				// bool.Parse ignores case, so both "True" and "false" parse.
				if( !bool.Parse(selected.Value) ) {
					selected=null;
				}
			}
		}

		private void Cancel_Click( object sender,EventArgs e ) {
			this.DialogResult=DialogResult.Cancel;
			this.Close();
		}

		private void menuItem1_Click( object sender,EventArgs e ) {
			this.DialogResult=DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// A row with an icon button and a name checkbox, whose Value is copied both ways between
		/// the row and its checkbox.
		/// </summary>
		class AppEntry : TLHorizontalPanel {
			public TLButton button = new TLButton();
			public TLCheckBox label = new TLCheckBox();

			public AppEntry( Image image,string name ) : base() {
				this.Add(button);
				this.Add(label);
				this.Resized+=new EventHandler(AppEntry_Resized);
				button.Picture=image;
				label.Text=name;
				label.Changed+=new EventHandler(label_Changed);
				this.Changed+=new EventHandler(AppEntry_Changed);
			}

			private void AppEntry_Changed( object sender,EventArgs e ) {
				label.Value=this.Value;
			}

			private void label_Changed( object sender,EventArgs e ) {
				this.Value=label.Value;
			}

			private void AppEntry_Resized( object sender,EventArgs e ) {
				// The checkbox fills the rest of the row, so a row 240 wide with a 32-wide button
				// and PaddingX 6 gives a width of 196.
				label.Width=base.Width-button.Width-2*base.PaddingX;
			}
		}
	}
}//end-namespace
