/*
 * Lets the user scrub through a scrollable object larger than its container by pressing and
 * dragging on it. The pointer's position in the container maps proportionally to the object's
 * offset, clamped so that no gap shows. While the pointer is down, a selection panel follows the
 * item nearest the pointer. When the container sits in the global top layer, a dimmed snapshot of
 * the screen and an enlarged icon of that item are also shown. On release, the nearest item is
 * clicked if the object is still moving; otherwise the object and the selection animate to that
 * item.
 */
using System;
using ThrottleLibrary.model;
using ThrottleLibrary.model.inst;
using ThrottleLibrary.model.physics.movements;
using ThrottleLibrary.Util;
using ThrottleLibrary.Util.Images;
using ThrottleLibrary.model.macros;

namespace ThrottleLibrary.model.physics {
    public class DirectMovementHandler : Handler {
		private IContainer Container;
		private RootObject movingObject;
        private PageContainerWrapper GlobalContainer;
        private inst.Image avatar = new inst.Image();
        private inst.Image background = new inst.Image();
        private inst.Image currentSelImage = new inst.Image();
        private inst.Panel selection = new inst.Panel();
        private Movement Movement;
        private Movement SelMovement;
        /// <summary>
        /// Last pointer position in container coordinates, reused to place the selection again on
        /// load, move and resize.
        /// </summary>
        private System.Drawing.Point LastMousePosition=new System.Drawing.Point(0,0);

		public RootObject MovingObject {
			get {
				return movingObject;
			}
		}
        /// <summary>
        /// A 1x1 black bitmap created once for all instances; AlphaBlend stretches it over the
        /// snapshot to dim it.
        /// </summary>
        static System.Drawing.Bitmap pixel;
        /// <summary>
        /// Backing bitmap for the dimmed background; its size depends on the drawing mode chosen in
        /// StartupBackground.
        /// </summary>
        System.Drawing.Bitmap bmaux;

        static DirectMovementHandler() {
            pixel=new System.Drawing.Bitmap(1, 1);
            System.Drawing.Graphics g=System.Drawing.Graphics.FromImage(pixel);
            g.Clear(System.Drawing.Color.Black);
        }

		public DirectMovementHandler( RootObject MovingObject, IContainer BoundedContainer ) {
            // BoundedContainer must be an IMacro, because its GlobalContainer is read here before
            // any type check.
            GlobalContainer=(BoundedContainer as IMacro).GlobalContainer;
            selection.Visible=false;
            selection.RowSpan=0;
            selection.ColSpan=0;
            Movement=new GoToMovement(MovingObject);
            avatar.Visible=false;
            background.Visible=false;
            background.Dock = Dock.Full;
            background.ClickTransparent = true;
            background.Resized+=new TLResizedEventHandler(background_Resized);
            avatar.Anchor=Anchor.Center;
            avatar.ClickTransparent = true;
            GlobalContainer.TopLayer.Insert(0, background);
            GlobalContainer.TopLayer.Insert(1, avatar);
			movingObject = MovingObject;
			Container = BoundedContainer;
			MovingObject.MouseDown+=new TLMouseEventHandler( Widget_MouseDown );
			MovingObject.MouseUp+=new TLMouseEventHandler( Widget_MouseUp );
			MovingObject.MouseMove+=new TLMouseEventHandler( Widget_MouseMove );
			Container.Resized+=new ThrottleLibrary.model.TLResizedEventHandler( Container_Resized );
            // Only a macro container gets the skinned selection contents and a SelMovement;
            // otherwise SelMovement stays null, which the mouse handlers check before using it.
            if (Container is IMacro) {
                IMacro macro=(IMacro)Container;
                Container.Moved+=new TLMovedEventHandler(Container_Moved);
                Container.Resized+=new TLResizedEventHandler(Container_Resized);
                if (macro.Skin.SelImage!=null) {
                    inst.Image selImage=new inst.Image();
                    selImage.AutoSize=false;
                    selImage.Picture=macro.Skin.SelImage;
                    // Skin bitmaps are scaled by VGACompat, so a 20x20 image becomes 40x40 when
                    // that factor is 2.
                    selImage.Width=selImage.Picture.Width*Config.Current.VGACompat;
                    selImage.Height=selImage.Picture.Height*Config.Current.VGACompat;
                    selection.Add(selImage);
                }
                currentSelImage.AutoSize=false;
                // A skin rectangle fixes where the current-item image sits inside the selection;
                // without one the image is centred, and MouseIn resizes it to each icon.
                if (macro.Skin.SelPos!=System.Drawing.Rectangle.Empty) {
                    currentSelImage.Move(macro.Skin.SelPos.X*Config.Current.VGACompat, macro.Skin.SelPos.Y*Config.Current.VGACompat);
                    currentSelImage.Resize(macro.Skin.SelPos.Width * Config.Current.VGACompat, macro.Skin.SelPos.Height * Config.Current.VGACompat);
                } else {
                    currentSelImage.Anchor=Anchor.Center;
                }
                selection.Add(currentSelImage);
                selection.ClickTransparent = true;
                SelMovement=new GoToMovement(selection);
                (Container as IMacro).GlobalContainer.PageChanged+=new EventHandler(PageContainerWrapper_PageChanged);
            }
			Container.Load+=new TLEventHandler(Container_Load);
		}

        void PageContainerWrapper_PageChanged(object sender, EventArgs e) {
            HideLayer();
        }

		/// <summary>
		/// MouseIn at the origin picks the item nearest the moving object's current offset and
		/// shows its image before first use. The selection is added to the container's parent and
		/// placed within the container's bounds.
		/// </summary>
		private void Container_Load( RootObject sender, TLEventArgs args ) {
			MouseIn(new System.Drawing.Point(0, 0));
            if (Container is IMacro) {
                Container.Parent.Add(selection);
                ensureSelectionPosition(LastMousePosition, true);
            }
		}

		private void Container_VisibilityChange( RootObject sender, TLEventArgs args ) {
			selection.Visible=Container.Visible;
		}
		void Container_Moved( RootObject sender, TLMovedEventArgs args ) {
			ensureSelectionPosition(LastMousePosition, true);
		}

		/// <summary>
		/// Centres the selection on p, taken relative to the container origin, then clamps it
		/// inside the container. If the selection is larger than the container, it is aligned to
		/// the bottom or right edge. Example: container X 0, Right 200, selection 50 wide, p.X 10
		/// gives -15, clamped to 0. With Do false the point is only computed, as when it is used as
		/// an animation target.
		/// </summary>
		private System.Drawing.Point ensureSelectionPosition( System.Drawing.Point p, bool Do ) {
			int x=selection.X;
            int y=selection.Y;
			if ( selection.Height > Container.Height ) {
				y=Container.Bottom - selection.Height;
			} else {
				y=Container.Y + p.Y - selection.Height / 2;
				if ( y < Container.Y ) {
					y=Container.Y;
				}
				if ( y + selection.Height > Container.Bottom ) {
					y=Container.Bottom - selection.Height;
				}
			}
            if (selection.Width > Container.Width) {
                x=Container.Right - selection.Width;
            } else {
                x=Container.X + p.X - selection.Width / 2;
                if (x < Container.X) {
                    x=Container.X;
                }
                if (x + selection.Width > Container.Right) {
                    x=Container.Right - selection.Width;
                }
            }
			if ( Do ) {
					selection.Move(x, y);
			}
            return new System.Drawing.Point(x,y);
		}

        void background_Resized(RootObject sender, TLResizedEventArgs args) {
            StartupBackground();
        }

        /// <summary>
        /// Runs only for a container in the top layer. With DirectDraw, a single 32x32 black image
        /// at alpha 196 is made once and set to expand. Otherwise a bitmap matching the
        /// background's size is created again whenever that size changes, and ShowLayer draws the
        /// snapshot into it.
        /// </summary>
        private void StartupBackground() {
            if (ScrolledIsGlobal()) {
                if (GlobalSettings.UseDirectDraw) {
                    if (bmaux==null) {
                        if (background.Picture!=null) {
                            background.Picture.Dispose();
                        }
                        bmaux=new System.Drawing.Bitmap(32, 32);
                        System.Drawing.Graphics g=System.Drawing.Graphics.FromImage(bmaux);
                        g.Clear(System.Drawing.Color.Black);
                        g.Dispose();
                        OpenGLImage ogli=new OpenGLImage(new PictureWrapper(bmaux));
                        background.Picture=ogli;
                        ogli.Alpha=196;
                        background.ExpandIfNecesary=true;
                    }
                } else if (bmaux == null || bmaux.Width != background.Width || bmaux.Height != background.Height) {
                    if (background.Picture!=null) {
                        background.Picture.Dispose();
                    }
                    bmaux=new System.Drawing.Bitmap(background.Width, background.Height);
                }
            }
        }

        /// <summary>
        /// Renders the whole page into bmaux with the top layer hidden, then stretches the black
        /// pixel over it with constant source alpha 128 to darken it by about half. The current
        /// page is then moved to X 100000, out of view, so only the dimmed copy shows; HideLayer
        /// moves it back to 0.
        /// </summary>
        private void ShowLayer() {
            GlobalContainer.HideOverlays();
            if (ScrolledIsGlobal()) {
                StartupBackground();
                avatar.Visible=true;
                background.Visible=true;
                if (!GlobalSettings.UseDirectDraw) {
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmaux);
                    System.Drawing.Graphics bg = System.Drawing.Graphics.FromImage(pixel);
                    GlobalContainer.TopLayer.Visible=false;
                    GlobalContainer.MainContainer.Invalidate();
                    GlobalContainer.Cycle(new TLGraphics(g));
                    GlobalContainer.TopLayer.Visible=true;
                    GlobalContainer.CurrentPage.X=100000;
                    IntPtr surface=bg.GetHdc();
                    IntPtr dest=g.GetHdc();
                    PlatformAPIs.BLENDFUNCTION alphaStuff=new PlatformAPIs.BLENDFUNCTION(0, 0, 128, 0);
                    PlatformAPIs.AlphaBlend(dest, 0, 0, bmaux.Width, bmaux.Height, surface, 0, 0, pixel.Width, pixel.Height, alphaStuff);
                    bg.ReleaseHdc(surface);
                    g.ReleaseHdc(dest);
                    background.Picture=new PictureWrapper(bmaux);
                } else {
                    GlobalContainer.CurrentPage.X=100000;
                }
            }
            selection.Visible=true;
        }

        /// <summary>
        /// True when the container sits directly in the global top layer; only this case uses the
        /// dimmed backdrop and the avatar.
        /// </summary>
        private bool ScrolledIsGlobal() {
            return GlobalContainer.TopLayer.Items.Contains(Container);
        }

        private void HideLayer() {
            if (ScrolledIsGlobal()) {
                avatar.Visible=false;
                background.Visible=false;
                GlobalContainer.CurrentPage.X=0;
            }
            (Container as IMacro).GlobalContainer.ShowOverlays();
            selection.Visible=false;
        }

        /// <summary>
        /// Places the selection at the last pointer position again and clamps the moving object
        /// again, because the old offset may leave a gap at the new size.
        /// </summary>
        private void Container_Resized(RootObject sender, TLResizedEventArgs args) {
            ensureSelectionPosition(LastMousePosition, true);
            // bounds control:
            int x=MovingObject.X;
            int y=MovingObject.Y;
            if (EnsureBounds(ref x, ref y)) {
                movingObject.Move(x, y);
            }
        }

		/// <summary>
		/// Maps the pointer across the container to offsets that run 10% past each end. Example:
		/// container 100, object 300: p.X 0 gives 10, and p.X 100 gives -(100*220/100)+10 = -210.
		/// EnsureBounds then clamps these to 0 and -200, so each end is reached before the pointer
		/// reaches the container edge.
		/// </summary>
		private void Widget_MouseMove( RootObject sender, TLMouseEventArgs args ) {
			//move the scrolled panel along the mouse, ensuring bounds:
			int TargetX=movingObject.X;
			int TargetY=movingObject.Y;
            if (movingObject.Width>Container.Width) {
                System.Drawing.Point p=args.Point;
                TargetX = -(p.X * (movingObject.Width - (int)(Container.Width*0.8)) / Container.Width) + (int)(Container.Width*0.1);
            }
            if (movingObject.Height > Container.Height) {
                TargetY = -(args.Point.Y * (movingObject.Height - (int)(Container.Height*0.8))/ Container.Height) + (int)(Container.Height*0.1);
            }
            EnsureBounds(ref TargetX, ref TargetY);
			movingObject.Move(TargetX,TargetY);
			// The item shown is the one under the finger once the strip has moved, as on release.
			MouseIn(args.Point);
			args.Handled=true;
		}
		private void Widget_MouseUp( RootObject sender, TLMouseEventArgs args ) {
			MouseIn(args.Point);
            HideLayer();
			// Pointer converted into the moving object's own coordinates for the nearest-item
			// search.
			System.Drawing.Point p=new System.Drawing.Point(args.Point.X - movingObject.X, args.Point.Y - movingObject.Y);
			RootObject x=GetItemFor(p);
			// If the object is still moving, the release clicks the item. Otherwise the item's
			// centre is scaled to container coordinates and passed through the same mapping as a
			// drag. Example: container 100, object 300, item centre 150 gives cC.X 50 and TargetX
			// -(50*220/100)+10 = -100, which brings the item to the container's centre. The
			// selection animates toward cC as well.
			if ( movingObject.Moving ) {
                args.Handled=true;
                if (x != null) {
                    x.DoClick();
                }
			} else if ( x != null ) {
				int TargetX=movingObject.X;
				int TargetY=movingObject.Y;
                System.Drawing.Point c=Geometry.Center(x.Bounds);
                System.Drawing.Point cC=new System.Drawing.Point(c.X * Container.Width / movingObject.Width, c.Y * Container.Height / movingObject.Height);
                if (movingObject.Width > Container.Width) {
                    TargetX = -(cC.X * (movingObject.Width - (int)(Container.Width*0.8)) / Container.Width) + (int)(Container.Width*0.1);
			    }
			    if (movingObject.Height > Container.Height) {
				    TargetY = -(cC.Y * (movingObject.Height - (int)(Container.Height*0.8))/ Container.Height) + (int)(Container.Height*0.1);
			    }
                EnsureBounds(ref TargetX, ref TargetY);
                if (selection != null && SelMovement!=null) {
                    System.Drawing.Point pointSel=ensureSelectionPosition(cC, false);
                    SelMovement.TargetX=pointSel.X;
                    SelMovement.TargetY=pointSel.Y;
                    SelMovement.Start();
                }
                Movement.TargetX=TargetX;
                Movement.TargetY=TargetY;
                Movement.Start();
            }
		}

        /// <summary>
        /// Returns the visible child whose centre is closest to pos, keeping the first one on ties.
        /// Returns null if the moving object is not a container or has no visible children.
        /// </summary>
        RootObject GetItemFor(System.Drawing.Point pos) {
            RootObject ret=null;
            if (movingObject is IContainer) {
                IContainer container=(IContainer)movingObject;
                float dist=float.MaxValue;
                foreach (RootObject o in container.Items) {
                    if (o.Visible) {
                        float otherDist = Geometry.Distance(pos, Geometry.Center(o.Bounds));
                        if (otherDist<dist) {
                            ret=o;
                            dist=otherDist;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// p is in container coordinates. For an icon, its big icon fills the avatar (scaled by
        /// VGACompat) when the backdrop is in use, and its image fills the selection. Other items
        /// leave both unchanged, but the selection still follows p.
        /// </summary>
        void MouseIn(System.Drawing.Point p) {
            RootObject item=GetItemFor(new System.Drawing.Point(p.X - movingObject.X, p.Y - movingObject.Y));
            if (item!=null && item is Icono) {
                Icono icono=(Icono)item;
                if (ScrolledIsGlobal()) {
                    avatar.Picture=icono.GetBigIcon();
                    if (avatar.Picture!=null) {
                        avatar.AutoSize = false;
                        avatar.Width = avatar.Picture.Width * Config.Current.VGACompat;
                        avatar.Height = avatar.Picture.Height * Config.Current.VGACompat;
                    }
                }
                if (currentSelImage.Anchor==Anchor.Center) {
                    currentSelImage.Resize(icono.MyImage.Width, icono.MyImage.Height);
                }
                currentSelImage.Picture=icono.MyImage.Picture;
            }
            LastMousePosition=p;
            ensureSelectionPosition(p, true);
        }

		private void Widget_MouseDown( RootObject sender, TLMouseEventArgs args ) {
            // Running animations are stopped so they no longer move the object or the selection
            // while the user drags.
            Movement.Stop();
            if (selection != null && SelMovement != null) {
                SelMovement.Stop();
            }
			MouseIn(args.Point);
            ShowLayer();
			args.Handled=true;
		}

		/// <summary>
		/// Ensures moving object will be inside the container
		/// </summary>
		/// <param name="TargetX">X position to set our moving object</param>
		/// <param name="TargetY">Y position to set our moving object</param>
		/// <returns>true if any corrections was made</returns>
		protected bool EnsureBounds( ref int TargetX, ref int TargetY ) {
			bool xChanged=false;
			bool yChanged=false;
			TargetX=CheckValue(TargetX, movingObject.Width, Container.Width, ref xChanged);
			TargetY=CheckValue(TargetY, movingObject.Height, Container.Height, ref yChanged);
            return xChanged || yChanged;
        }

		/// <summary>
		/// Clamps one axis. Content that fits, or a non-positive parent size, is pinned to 0 and
		/// always reported as changed. A positive offset is pulled back to 0. An offset that leaves
		/// a gap at the far end becomes ParentMax - MyMax. Example: 300 inside 100 at -250 gives
		/// -200.
		/// </summary>
		protected int CheckValue( int Target, int MyMax, int ParentMax, ref bool changed ) {
			int TargetAux=Target;
            if (ParentMax <= 0 || MyMax <= ParentMax) {
                TargetAux=0; // we are the parent still there is room to us
				changed=true;
			} else if ( Target > 0 ) {
                changed=true;
				TargetAux=0; // setting our left border to zero
			} else if ( MyMax + Target < ParentMax ) { // we are expanding beyond the right edge (I know this is weird)
				changed=true;
                if (Target!=0) {
				    TargetAux=ParentMax - MyMax; // right align the right edge 
                }
			}
			return TargetAux;
		}

		/// <summary>
		/// Handlers are removed by building equal delegates, which match the subscribed ones on
		/// target and method.
		/// </summary>
		public override void Dispose() {
			MovingObject.MouseDown-=new TLMouseEventHandler(Widget_MouseDown);
			MovingObject.MouseUp-=new TLMouseEventHandler(Widget_MouseUp);
			MovingObject.MouseMove-=new TLMouseEventHandler(Widget_MouseMove);
			Container.Resized-=new ThrottleLibrary.model.TLResizedEventHandler( Container_Resized );
			Container.Moved-=new TLMovedEventHandler(Container_Moved);
			Container.Resized-=new TLResizedEventHandler(Container_Resized);
			Container.VisibilityChange -= new TLEventHandler( Container_VisibilityChange );
			Container.Load -= new TLEventHandler( Container_Load );
		}
	}
}
