/*
 * An icon control configured from XML. Init builds a panel holding an optional skin background and
 * the icon Image, plus an optional selection background and text label. It resolves the path
 * attribute against the widgets or skin folder, wires the exec action, loads the image and an
 * optional "_noclicked" variant, and sizes the control from the image when width or height is
 * zero. Path tokens register Changeable sources whose Changed reloads the image on the UI thread.
 * Status changes swap the normal and pressed pictures. Disposal releases images and listeners.
 */
using System;
using System.Xml;
using ThrottleLibrary.model;
using ThrottleLibrary.model.effects;
using System.IO;
using System.Xml.XPath;

using ThrottleLibrary.Util.Images;
using System.Collections.Generic;
using System.Diagnostics;
using ThrottleLibrary.model.inst;
using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros {
	public class Icono : IMacro {
		internal Image MyImage;
		private Text text;
		private Image SelectionBackground;
		protected ThrottleImage imagen;
		protected ThrottleImage bigicon;
		/// <summary>
		/// Shown in the Normal state when present. imagen is then shown only while pressed or
		/// selected.
		/// </summary>
		private ThrottleImage imagenNoClicked;
		public int iconwidth;
		public string path;
		public int iconheight;
		protected string action;
		private bool ShowText;
		protected string parametros = "";
		private List<Changeable> changeable;
		private bool scaleWidth;
		private bool scaleHeight;
		/// <summary>
		/// Set after each image load and consumed by the next BeforePaint, which redoes the
		/// aspect-ratio resize.
		/// </summary>
		private bool pendingScale;
		
		private void LoadIcono(string path) {
			try {
				imagen = ImageFactory.GetInstance(path);
			} catch (Exception e) {
			   Debug.WriteLine("Exception loading icon:"+path+","+e);
			}
        }
        
		/// <summary>
		/// Only images that report CanBeRecovered are disposed, so pLoadResources can bring them
		/// back later.
		/// </summary>
		public override bool FreeResources() {
			try {
				if (imagen != null && imagen.CanBeRecovered) imagen.Dispose();
				if (imagenNoClicked != null && imagenNoClicked.CanBeRecovered) {
					imagenNoClicked.Dispose();
				}
				if (bigicon != null && bigicon.CanBeRecovered) bigicon.Dispose();
			} catch(Exception ex) {
			   Debug.WriteLine(""+ex);
			}
			
			return base.FreeResources();
		}

		/// <summary>
		/// imagen is recovered without the CanBeRecovered check that guards the other two images.
		/// </summary>
		public void pLoadResources() {
			if (imagen != null) {
			   imagen.Recover();
			}
	        if (imagenNoClicked != null && imagenNoClicked.CanBeRecovered) {
                imagenNoClicked.Recover();
	        }
			if (bigicon != null && bigicon.CanBeRecovered) bigicon.Recover();

		}


		public override bool LoadResources() {
			// Recovering touches UI objects, so a call from another thread is marshalled through
			// the container.
			if (GlobalContainer.InvokeRequired) {
				GlobalContainer.Invoke(new PageContainerWrapper.VoidDelegate(pLoadResources));
			} else {
				pLoadResources();
			}
			return base.LoadResources();
		}

		/// <summary>
      /// se usa para extraer imagenes en tamaño alto para pantallas de alta resolución
      /// si no existe la imagen con _big se devuelve la normal
      /// </summary>
      /// <returns></returns>
	
		public ThrottleImage GetBigIcon(){
         if (bigicon!=null){
            return bigicon;
         }
         string mypath=StateHelper.ReplaceSpecial(path);
         if (mypath!=null){
         	// Every "." in the path gets "_big." appended, so "icons\home.png" becomes
         	// "icons\home_big.png". The result is cached in bigicon after the first hit.
         	string bigpath=mypath.Replace(".","_big.");
         	
         	// Contact paths never look for a big variant. They, and paths without a big file, fall
         	// back to the normal image, or null if none loaded.
         	if (!mypath.StartsWith(":Contact:") && File.Exists(bigpath)) {
	         	if (bigicon==null) bigicon=ImageFactory.GetInstance(bigpath);
	         	return bigicon;
         	} else if(imagen!=null) {
         		return imagen;
         	}
         }
         return null;
		}

		public Icono(XmlNode Node, PageContainerWrapper GlobalContainer) : base(Node, GlobalContainer) {
			Disposed += Icono_Disposed;
		}

		void Icono_BeforePaint(RootObject sender, TLPaintEventArgs args) {
			// One-shot resize using the image aspect ratio. For a 200x100 image and width 80,
			// ratio 2 gives height 40, and the icon area is then the size inset by the button
			// margin on each side.
			if (pendingScale) {
				pendingScale = false;
				if (imagen!=null) {
					if (scaleHeight) {
						float ratio=(float)imagen.Width/imagen.Height;
						Resize(Width,(int)(Width/ratio));
	                	iconwidth=Width-2*Skin.ButtonBackMargin;
	                	iconheight = Height-2*Skin.ButtonBackMargin;
						MyImage.Resize(iconwidth,iconheight);
					}
					if (scaleWidth) {
						float ratio=(float)imagen.Width/imagen.Height;
						Resize((int)(Height*ratio),Height);
	                	iconwidth=Width-2*Skin.ButtonBackMargin;
	                	iconheight = Height-2*Skin.ButtonBackMargin;
						MyImage.Resize(iconwidth,iconheight);
					}
				}
			}
		}
		
		void Icono_Disposed(RootObject sender, TLEventArgs args) {
			// Disposes all three images and unhooks every Changeable so path changes no longer
			// reach this control.
			if (imagen!=null)  imagen.Dispose();
			if (imagenNoClicked!=null) imagenNoClicked.Dispose();
			if (bigicon!=null) bigicon.Dispose();
			bigicon=null;
			imagen=null;
			imagenNoClicked = null;
			if (changeable!=null) {
				foreach (Changeable c in changeable){
					c.UnregisterUpdate(ListenerPool);
					c.Changed -= PathChanged;
				}
			}
			changeable=null;
		}

		public override void Init(ListenerPool lp) {
			base.Init(lp);
			MyImage = new Image();
			MyImage.AutoSize = false;
			inst.Panel auxPanel = new inst.Panel();
			StatusChanged+=Icono_StatusChanged;
            if (Skin.SelImage != null) {
                SelectionBackground = new Image();
                Add(SelectionBackground);
                SelectionBackground.Dock = Dock.Full;
                SelectionBackground.Picture = Skin.SelImage;
                SelectionBackground.Visible = false;
            }
            if (Skin.ButtonBack != null) {
                Image background = new Image();
                background.Dock = Dock.Full;
                background.Picture = Skin.ButtonBack;
                auxPanel.Add(background);
            }
            MyImage.Anchor = Anchor.Center;
            auxPanel.AutoSize = false;
            auxPanel.Add(MyImage);
            Add(auxPanel);
            try {
				//cargamos el icono
				if (Node.Attributes["path"] != null && Node.Attributes["path"].InnerText.Length > 0) {
					// Paths starting with "\", "#" or ":" stay as they are. "widgets\" paths map
					// into the widgets folder. Anything else is taken relative to the skin folder.
					path = Config.Current.parse(Tools.ParsePath(Node.Attributes["path"].InnerText));
					if (!(path.StartsWith("\\") || path.StartsWith("#") || path[0] == ':')) {
						if (path.ToLower().StartsWith("widgets\\")) {
							path = Widget.WidgetsPath + path.Substring("widgets\\".Length);
						} else {
							// The skin folder is the config path cut before its last "\setups", so
							// "D:\skin\setups\main.xml" yields "D:\skin".
							string skinPath = Config.Current.path.Substring(0, Config.Current.path.LastIndexOf("\\setups"));
							path = skinPath + "\\" + path;
						}
					}
				}
				System.Drawing.Size bitmapSize=new System.Drawing.Size();

				//cargamos la accion a ejecutar
				if (Node.Attributes["exec"] != null) {
                    Events.Clickable = true;
                    action = Config.Current.parse(Node.Attributes["exec"].InnerText);
                    //let's see if we can add a listener to this button to check what active page it is in to set it as selected
                    if (Config.Current.showselectedpage && ":page".Equals(action.ToLower())) {
                    	// Page buttons follow page changes so the one for the current page can
                    	// show as selected.
                    	GlobalContainer.PageChanged+=PageContainerWrapper_PageChanged;
                    }
               } 
                
               //can load the span and add a label if needed
                if (Node.Attributes["rowspan"] != null) RowSpan = int.Parse(Node.Attributes["rowspan"].InnerText);
				if (Node.Attributes["showtext"] != null) {
					ShowText = bool.Parse(Config.Solve(Node.Attributes["showtext"].InnerText));
				}
				if (Node.Attributes["params"] != null) {
					parametros = Config.Current.parse(Node.Attributes["params"].InnerText);
				}
				if (action != null) {
					Event clk = new Event(new ThrottleLibrary.Componentes.Events.Action(action, parametros), Events);
				}
				// The first load passes true so ReplaceSpecial fills the changeable list that is
				// subscribed just below.
				loadResources(true);
				if (action!=null && action.ToLower().Equals(":page") && Config.Current.showselectedpage) {
                	// Sets the initial Selected or Normal state before any page change fires.
                	PageContainerWrapper_PageChanged(null,null);
                }
                // we get the size from the image we are displaying
                // to resize the panels if auto adjust is in effect
                if (imagen != null) {
                 	bitmapSize.Height = imagen.Height;
                 	bitmapSize.Width = imagen.Width;                 	
                }
				if (changeable!=null) {
					foreach (Changeable c in changeable) {
						c.Changed+=PathChanged;
					}
				}
					
				int width = Width;
               int height = Height;
                //adjust size to the image loaded with respect to original aspect
                //this include autoscale
                if (!(this is Texto)) {
                	// A missing width with a given height, or the reverse, is recorded so
                	// Icono_BeforePaint can redo the aspect fit. Texto is excluded.
                	if (width==0 && height!=0) scaleWidth=true;
                	if (height==0 && width!=0) scaleHeight=true;
                }
                if (scaleHeight || scaleWidth) {
					BeforePaint+=Icono_BeforePaint;
                }
                // Fills in a zero dimension from the image. For width 0, height 60 and a 120x40
                // image, ratio 3 gives width 180. When both are 0, height becomes VGACompat times
                // the image height plus the margin, and width follows from the ratio.
                if (height == 0 || width == 0) {
                    float ratio;
                    // let's see if we have a fixed width
                    if (width == 0) {
                        // let's search for auto adjust size
                        if (height == 0) height = Math.Max(height, imagen != null ? Config.Current.VGACompat * bitmapSize.Height + Skin.ButtonBackMargin : 0);
                        if (height != 0) {
                            ratio = (float)bitmapSize.Width / bitmapSize.Height;
                            width = (int)(height * ratio);
                        } else {
                            width = Math.Max(width, imagen != null ? Config.Current.VGACompat * bitmapSize.Width + Skin.ButtonBackMargin : 0);
                        }
                    }
                    
                    // let's see if we have a fixed height
                    if (height == 0) {
                        // Fixed width, missing height: for width 90 and a 120x40 image, ratio 1/3
                        // gives height 30.
                        ratio = (float)bitmapSize.Height / bitmapSize.Width;
                        height = (int)(Width * ratio);
                    }
                    Resize(width, height);
                }
                if (Node.Attributes["name"] != null)
                    Name = Node.Attributes["name"].InnerText;
                // let's fix button back size if it comes automaticaly from the image size
                iconwidth = width - 2 * Skin.ButtonBackMargin;
                iconheight = height - 2 * Skin.ButtonBackMargin;


                auxPanel.Resize(width, height);
                MyImage.Resize(iconwidth, iconheight);
                if (ShowText) {
                    text = new Text();
                    text.Value = Name;
                    // Long names are cut to IconMaxText characters with "..." appended.
                    if (text.Value.Length > Skin.IconMaxText) {
                        text.Value = text.Value.Substring(0, Skin.IconMaxText) + "...";
                    }
                    text.TextColor = new System.Drawing.SolidBrush(Skin.IconTextColor);
                    text.TextFont = Skin.IconTextFont;
                    text.Y = auxPanel.Bottom + Skin.IconTextSpacing;
                    text.Anchor = Anchor.CenterX;
                    auxPanel.Anchor = Anchor.CenterX;
                    // Keeps the label just below the panel whenever the panel is resized.
                    auxPanel.Resized += auxPanel_Resized;
                    Add(text);
                }
                
				// Clickable icons that have no _noclicked variant get a ZoomEffect built on this
				// control.
				if (imagenNoClicked == null && Events.Clickable) {
            	    ZoomEffect ze=new ZoomEffect(this);
				}
            } catch (Exception e) {
				Debug.WriteLine(""+e, "Exception");
            }
            
        }

		void PageContainerWrapper_PageChanged(object sender, EventArgs e) {
			// Selected only when the params value equals the current page's name; every other page
			// sets Normal.
			if (parametros!=null && parametros.Equals(GlobalContainer.CurrentPage.Name)) {
				Status=States.Selected;
			} else {
				Status=States.Normal;
			}
		}

		void Icono_StatusChanged(RootObject sender, TLStatusChangedArgs args) {
			// Selected counts as pressed, so the current page's button shows the pressed image and
			// the selection background.
			bool pressed=args.NewState==States.Pressed || args.NewState==States.Selected;
			if (imagenNoClicked!=null) {
				if (pressed) MyImage.Picture=imagen;
				else MyImage.Picture = imagenNoClicked;
			}
			if (SelectionBackground!=null) {
				SelectionBackground.Visible=pressed;
			}
		}


		void auxPanel_Resized(RootObject sender, TLResizedEventArgs args) {
			text.Y = sender.Bottom + Skin.IconTextSpacing;
		}

		public void PathChanged(Changeable sender, ThrottleChangedEventsArgs args) {
			// Changeable sources may fire on another thread, so the reload is marshalled to the
			// container's thread.
			if (GlobalContainer.InvokeRequired ) {
				GlobalContainer.Invoke(new PlatformAPIs.VoidDelegate(pPathChanged));
			} else {
				pPathChanged();
			}
		}

		private void pPathChanged() {
			// Fields are nulled after freeing so loadResources does not return early on a stale
			// imagen. Passing false keeps the existing changeable subscriptions instead of
			// collecting new ones.
			FreeResources();
			imagen = null;
			imagenNoClicked=null;
			bigicon=null;
			loadResources(false);
			Invalidate();
			Events.RaiseEvent(Event.EventNames.Invalidate,this);
		}

		private void loadResources(bool usechangeable) {
			// Returns early while an image is already loaded, which is why pPathChanged clears
			// imagen first.
			if (imagen != null) return;
			if (path != null && path.Length > 0) {
				string realpath;
				if (usechangeable) {
					realpath = StateHelper.ReplaceSpecial(path,out changeable,ListenerPool).ToString();
				} else {
					realpath = StateHelper.ReplaceSpecial(path).ToString();
				}
				try {
					LoadIcono(realpath);
					if (!path.StartsWith(":")) {
						// The variant is found by replacing ".png" with "_noclicked.png". It is
						// loaded only if that file exists and the path is not a ":" token.
						string noclickedpath = realpath.Replace(".png","_noclicked.png");
						if (File.Exists(noclickedpath)) {
							imagenNoClicked = ImageFactory.GetInstance(noclickedpath);
						}
					}
				} catch (Exception e) {
					Debug.WriteLine("Icon not loaded: "+e , "Error");
				}
			} else if (action != null && action.Length > 0 && !(this is Texto)) {
				imagen = ImageFactory.GetInstance(action);
			}
			if (imagen != null) {
				pendingScale = true;
				// Starts with the _noclicked variant when the control is in the Normal state and
				// that variant exists.
				MyImage.Picture = ((Status == States.Normal) && imagenNoClicked != null) ? imagenNoClicked : imagen;
			}
			
		} 
	}

}
