using System.Xml;
using ThrottleLibrary.Util;
using System.Collections.Generic;
using ThrottleLibrary.model;
using ThrottleLibrary.model.inst;

namespace ThrottleLibrary.model.macros {
	/// <summary>
	/// A button that plays an animated picture from the "path" attribute and drops and reloads it
	/// whenever a value named in that path changes.
	/// </summary>
	public class Animation : IMacro {
		private Image SelectionBackground;
        private List<Changeable> changeable;
		private inst.Animation Image = new inst.Animation();
		private inst.Panel BackPanel = new inst.Panel();
		private int times=1;
		private bool forceLoad = true;
		public Animation( XmlNode Node, PageContainerWrapper GlobalContainer )
			: base( Node, GlobalContainer ) {
		}
		public override void  Init( ListenerPool lp ) {
			base.Init( lp );
			this.StatusChanged+=new TLStatusChangedEventHandler(Icono_StatusChanged);
			BeforePaint+=new TLPaintEventHandler(Animation_BeforePaint);
			if ( Skin.SelImage != null ) {
				SelectionBackground=new Image();
				this.Add( SelectionBackground );
				SelectionBackground.Dock=ThrottleLibrary.model.Dock.Full;
				SelectionBackground.Picture=Skin.SelImage;
				SelectionBackground.Visible=false;
			}
			if (Skin.ButtonBack != null) {
				Image backImage = new Image();
				backImage.Dock=ThrottleLibrary.model.Dock.Full;
				backImage.Picture=Skin.ButtonBack;
				BackPanel.Add(backImage);
				this.Add(BackPanel);
			}
			// Any failure while reading attributes is only written to debug output, leaving the
			// control partly set up.
			try {
                string action = null, args="";
                if (Node.Attributes["exec"]!=null) {
                    Events.Clickable=true;
                    action=Config.Solve(Node.Attributes["exec"].InnerText);
                }
                if (Node.Attributes["params"]!=null) {
                    args=Config.Solve(Node.Attributes["params"].InnerText);
                }
                if (action != null) {
                    new ThrottleLibrary.Componentes.Events.Event(new ThrottleLibrary.Componentes.Events.Action(action,args), Events);
                }
				if ( Node.Attributes[ "times" ] != null ) {
					times=int.Parse( Config.Solve( Node.Attributes[ "times" ].InnerText ) );
				}
				// The changeables found in the path are what c_Changed listens to; if "path" is
				// absent this throws and the rest of Init is skipped.
				StateHelper.ReplaceSpecial(Node.Attributes[ "path" ].InnerText, out changeable, this.ListenerPool );
				Image.Times=times;
				Image.Dock = Dock.Full;
				BackPanel.Resize( Width,Height );
				Resize( Width, Height );
				Add( Image );
                foreach (Changeable c in changeable) {
                    c.Changed+=new ThrottleChangedEventHandler(c_Changed);
                }
			} catch (System.Exception e) {
				System.Diagnostics.Debug.WriteLine("" + e, "Exception");
			}
		}

		private void Animation_BeforePaint( RootObject sender, TLPaintEventArgs args ) {
			// Loads lazily on first paint; forceLoad stops a missing file from being retried on
			// every paint until a change or resource reload sets it again.
			if ( Image.AnimatedImage == null && forceLoad) {
				LoadAnimation();
			}
		}
		public void LoadAnimation() {
            // Cleared before the file check, so a failed load is not repeated on each paint.
            forceLoad = false;
            string fileName=Tools.ParsePath(StateHelper.ReplaceSpecial(Node.Attributes[ "path" ].InnerText));
            Imaging.AnimatedPicture img;
            // Only a ".mng" suffix picks the MNG decoder; any other name is read as APNG.
            if (fileName.EndsWith(".mng")) {
                img=new ThrottleLibrary.Imaging.MNG.MNG();
            } else {
                img=new ThrottleLibrary.Imaging.APNG.APNG();
            }
            if (System.IO.File.Exists(fileName)) {
                img.Load(fileName);
                Image.AnimatedImage=img;
            } else {
                System.Diagnostics.Debug.WriteLine("File for animation doesn't exist: "+fileName);
            }
		}

		private void c_Changed( Changeable sender, ThrottleChangedEventsArgs args ) {
			// Dropping the picture and setting forceLoad makes the next paint load the file the
			// path now resolves to.
			Image.AnimatedImage = null;
			forceLoad = true;
			Events.RaiseEvent(ThrottleLibrary.Componentes.Events.Event.EventNames.Show, this);
            Run();
		}
		private void Icono_StatusChanged( RootObject sender, TLStatusChangedArgs args ) {
			bool selected=(args.NewState == ThrottleLibrary.model.States.Pressed || args.NewState == ThrottleLibrary.model.States.Selected);
			if (SelectionBackground != null) {
				this.SelectionBackground.Visible=selected;
			}
		}

        internal void Run() {
            Image.DoAnimation();
        }

        public override bool LoadResources()
        {
            LoadAnimation();
            return base.LoadResources();
        }

        public override bool FreeResources()
        {
            // Releases the picture but keeps forceLoad set so the next paint reloads it.
            Image.AnimatedImage = null;
            forceLoad = true;
            return true;
        }
	}
}
