/*
 * Draws an analog clock over an icon. Each hours, minutes or seconds child element adds a hand,
 * which is either a coloured line or a rotatable PNG shown in its own Image child. Init reads
 * these elements, builds a format string and registers a DateListener whose Changed event
 * invalidates the control. Before each paint, UpdateImages re-rotates any PNG hand whose value
 * changed and SetLocations places it over the icon centre. Action_Paint then draws line hands for
 * units without a PNG. Disposal unregisters the listener.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

using ThrottleLibrary.model;
using ThrottleLibrary.model.effects;

using ThrottleLibrary.Util.Images;

using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros {
	public class Clock : Icono {
		bool bSeconds = false;
		bool bHours = false;
		bool bMinutes = false;
		DateListener dl;
		ThrottleImgRotable png_hours = null;
        ThrottleImage dot = null;
		ThrottleImgRotable png_minutes = null;
        ThrottleImgRotable png_seconds = null;
        private ThrottleLibrary.model.inst.Image iSeconds = new ThrottleLibrary.model.inst.Image();
        private ThrottleLibrary.model.inst.Image iHour = new ThrottleLibrary.model.inst.Image();
        private ThrottleLibrary.model.inst.Image iMinutes = new ThrottleLibrary.model.inst.Image();
        private ThrottleLibrary.model.inst.Image iDot = new ThrottleLibrary.model.inst.Image();
        string s_png_hours=null;
        string s_png_minutes=null;
        string s_png_seconds=null;        
        Color seconds=Color.Transparent;
		Color hour=Color.Transparent;
		Color minutes=Color.Transparent;
        bool secondsinterpolate=true;
        /// <summary>
        /// Last rotation step applied to each PNG hand; a rotation is redone only when the current
        /// value differs.
        /// </summary>
        int hourupdate;
        int minuteupdate;
        int seccondupdate;
        /// <summary>
        /// Collects "hh", "mm" and "ss" in the order the child elements appear and is passed to the
        /// DateListener.
        /// </summary>
        string format="";
        /// <summary>
        /// Pivot of each PNG hand, taken from the "center" attribute and restored on every reload.
        /// </summary>
        private Point p_png_hours = Point.Empty;
        private Point p_png_minutes = Point.Empty;
        private Point p_png_seconds = Point.Empty;

        /// <summary>
        /// Only rotatable images are usable as hands; any other loaded image is disposed and null
        /// is returned.
        /// </summary>
        ThrottleImgRotable LoadPng(string path) {
        	ThrottleImage img = ImageFactory.GetInstance(path);
        	if (img!=null) {
	            if (img is ThrottleImgRotable) {
    		        return (ThrottleImgRotable)img;
    		    } else {
                   img.Dispose();
    		    }
        	}
            return null;
        }

        /// <summary>
        /// The center attribute is "x,y" in image pixels. A parse failure is logged, and the image
        /// may still be returned without a center. The path is output even when loading fails, but
        /// UpdateImages ignores a unit whose image is null.
        /// </summary>
        ThrottleImgRotable LoadPng(XmlNode xn,out string path,out Point p) {
            ThrottleImgRotable imgr = null;
            p=Point.Empty;
            path=null;
            if (xn.Attributes["path"] != null) {
                try {
                    path = Config.Current.parse(Tools.ParsePath(xn.Attributes["path"].InnerText));
                    imgr = LoadPng(path);
                    if (imgr!=null && xn.Attributes["center"]!=null) {
                        string[] pz = xn.Attributes["center"].InnerText.Split(',');
                        imgr.SetCenter(int.Parse(pz[0]), int.Parse(pz[1]));
                        p = new Point(imgr.Center.X,imgr.Center.Y);
                        
                    }
                } catch(Exception ex1) {
					Debug.WriteLine("Exception : " + ex1);
                }
                
            }
            return imgr;
        }
        
        public Clock(XmlNode xn, PageContainerWrapper GlobalContainer) : base(xn, GlobalContainer) {
			Disposed+=Clock_Disposed;
		}

		void Clock_Disposed(RootObject sender, TLEventArgs args) {
			if (dl!=null) {
				// Detaches from the listener pool and the Changed event so a disposed clock is no
				// longer invalidated.
				dl.UnregisterUpdate(ListenerPool);
				dl.Changed-=new ThrottleChangedEventHandler(Clock_Changed);
			}
		}

        public override void Init(ListenerPool lp) {
            base.Init(lp);
            try {
                foreach (XmlNode node in FlowStatements.Filter(Node.ChildNodes,Config.Current)) {
                    if (node.Name.Equals("hours")) {
                        bHours = true;
                        if (node.Attributes["color"] != null) {
							hour = Tools.getColorFromString(node.Attributes["color"].InnerText);
						}
						format+="hh";
                        png_hours=LoadPng(node,out s_png_hours,out p_png_hours);
                        // Hand images get no span and no auto size because SetLocations moves and
                        // resizes them explicitly.
                        iHour.RowSpan=0;
                        iHour.ColSpan=0;
                        iHour.AutoSize=false;
                        Add(iHour);
                    }
                    if (node.Name.Equals("minutes")) {
                        bMinutes = true;
                        if (node.Attributes["color"] != null) {
							minutes = Tools.getColorFromString(node.Attributes["color"].InnerText);
                        }
                        format+="mm";
                        png_minutes=LoadPng(node,out s_png_minutes,out p_png_minutes);
                        iMinutes.RowSpan=0;
                        iMinutes.ColSpan=0;
                        iMinutes.AutoSize=false;
                        Add(iMinutes);
                    }
                    if (node.Name.Equals("seconds")) {
                        bSeconds = true;
                        if (node.Attributes["color"] != null) {
                            seconds = Tools.getColorFromString(node.Attributes["color"].InnerText);
                        }
                        format+="ss";
                        png_seconds=LoadPng(node,out s_png_seconds,out p_png_seconds);
                        iSeconds.RowSpan=0;
                        iSeconds.ColSpan=0;
                        iSeconds.AutoSize=false;
                        Add(iSeconds);
                    }
                }
                // The listener is created after all children are read, so its format covers every
                // configured unit.
                dl = new DateListener(format);
                dl.Changed+=new ThrottleChangedEventHandler(Clock_Changed);
                dl.RegisterUpdate(ListenerPool);
            } catch (Exception ex) {
                Debug.WriteLine(""+ex, "Exception");
            }
            // The dot is read outside the try, so it still loads when hand setup throws.
            if (Node.Attributes["dot"] != null) {
                string dotpath = Config.Current.parse(Tools.ParsePath(Node.Attributes["dot"].InnerText));
                dot = ImageFactory.GetInstance(dotpath);
                iDot.AutoSize=false;
                iDot.Picture=dot;
                Add(iDot);
            }
            BeforePaint+=new TLPaintEventHandler(Clock_BeforePaint);
            // The first call positions the hands immediately instead of waiting for the first
            // paint.
            UpdateImages();
        }
        
		void Clock_BeforePaint(RootObject sender, TLPaintEventArgs args) {
			if (Visible) UpdateImages();
		}

        public override bool Action_Paint(TLPaintEventArgs ea) {
			
            if (Visible) {
                base.Action_Paint(ea);
        		Clock_Paint(this,ea);
			}
			return false;
		}

		void Clock_Paint(RootObject sender, TLPaintEventArgs args) {
            // Centre of the icon image in paint coordinates, used as the pivot for the line hands.
            int x = X + MyImage.X + MyImage.Width/2 + args.OffSet.X;
            int y = Y+  MyImage.Y + MyImage.Height/2 + args.OffSet.Y;
            float seconds = DateTimeExt.Now.Second;
            float minutes = DateTimeExt.Now.Minute;
            float hours = DateTimeExt.Now.Hour;
            int xh, yh;

            if (bHours && png_hours == null ) {
                    // The hour hand moves 30 degrees per hour plus a fraction for minutes: at
                    // 3:30, (3 + 0.5) * PI/6 is 105 degrees. A 24-hour value like 15 gives 450
                    // degrees, which is the same direction. Its length is half the radius.
                    xh = (int)(x + (Width / 2 * .5 * Math.Sin((hours + minutes / 60) * Math.PI / 6)));
                    // Y is subtracted because screen Y grows downward, so angle 0 points up.
                    yh = (int)(y - (Height / 2 * .5 * Math.Cos((hours + minutes / 60) * Math.PI / 6)));
                    args.G.DrawLine(new Pen(hour, 3), x, y, xh, yh);
            }
            if (bMinutes && png_minutes == null) {
                    // 6 degrees per minute, whole minutes only, so this hand jumps once a minute:
                    // at 15 minutes sin is 1 and it points right.
                    xh = (int)(x + (Width / 2 * .8 * Math.Sin((minutes) * Math.PI / 30)));
                    yh = (int)(y - (Height / 2 * .8 * Math.Cos((minutes) * Math.PI / 30)));
                    args.G.DrawLine(new Pen(this.minutes, 2), x, y, xh, yh);
            }
            if (bSeconds && png_seconds == null) {
					// Seconds use the same 6-degree step with the longest hand (0.85 of the
					// radius) and a 1-pixel pen.
					xh = (int)(x + Width / 2 * .85 * Math.Sin(seconds * Math.PI / 30));
					yh = (int)(y - Height / 2 * .85 * Math.Cos(seconds * Math.PI / 30));
					args.G.DrawLine(new Pen(this.seconds), x, y, xh, yh);
            }

		}

		public void Clock_Changed(Changeable o, ThrottleChangedEventsArgs tcea) {
			Invalidate();
			Events.RaiseEvent(Event.EventNames.Invalidate,this);
		}
		
		void UpdateImages() {
            int seconds = DateTimeExt.Now.Second;
            int minutes = DateTimeExt.Now.Minute;
            int hours = DateTimeExt.Now.Hour;
            // The hour step is hours*10 + minutes/6 with integer division, so it changes every 6
            // minutes. Times 3 it gives the angle: 3:30 gives 35 and 105 degrees, matching the
            // line hand.
            if ( hourupdate!=hours*10+minutes/6  && png_hours!=null && s_png_hours!=null) {
                hourupdate = hours*10+minutes/6;
                ThrottleImgRotable oldimg=png_hours;
                // The hand is reloaded from its path so each rotation starts from the upright
                // original rather than stacking on the previous angle.
                png_hours=LoadPng(s_png_hours);
                png_hours.SetCenter(p_png_hours.X,p_png_hours.Y);
                ThrottleImage newimg=(png_hours.Rotate((hours*10+minutes/6)*3));
                // The loaded copy is disposed once Rotate has produced the new image. The previous
                // rotated image is released only after its replacement exists.
                png_hours.Dispose();
                png_hours=(ThrottleImgRotable)newimg;
                oldimg.Dispose();
                iHour.Picture=newimg;
            }
            
            if (minuteupdate!=minutes && png_minutes!=null && s_png_minutes!=null) {
            	minuteupdate=minutes;
                ThrottleImgRotable oldimg=png_minutes;
                png_minutes=LoadPng(s_png_minutes);
                png_minutes.SetCenter(p_png_minutes.X,p_png_minutes.Y);
                ThrottleImage newimg=(png_minutes.Rotate(minutes*6));
                png_minutes.Dispose();
                png_minutes=(ThrottleImgRotable)newimg;
                oldimg.Dispose();
                iMinutes.Picture=newimg;
            }
            if (seccondupdate!=seconds && png_seconds!=null && s_png_seconds!=null) {
            	seccondupdate=seconds;
                ThrottleImgRotable oldimg=png_seconds;
                png_seconds=LoadPng(s_png_seconds);
                png_seconds.SetCenter(p_png_seconds.X,p_png_seconds.Y);
                ThrottleImage newimg=(png_seconds.Rotate(seconds*6));
                png_seconds.Dispose();
                png_seconds=(ThrottleImgRotable)newimg;
                oldimg.Dispose();
                iSeconds.Picture=newimg;
            }
        	// Runs on every call, so hand positions follow any resize of the icon even when no
        	// value changed.
        	SetLocations();
			
		}
		
		void SetLocations() {
			// Scale from image pixels to control pixels. It is the displayed-to-source width ratio
			// when a picture exists, otherwise the configured VGACompat.
			float compat = Config.Current.VGACompat;
			if (MyImage.Picture!=null && MyImage.Picture.Width>1) {
				compat = MyImage.Width / (float)MyImage.Picture.Width;
			}
			int xcenter=MyImage.Width/2+MyImage.X;
			int ycenter=MyImage.Height/2+MyImage.Y;
			if (bHours && png_hours != null) {
				// Offsets the hand by its scaled pivot so the pivot lands on the icon centre. With
				// compat 1.5 and center (10,40), the image moves 15 left and 60 up from the
				// centre.
				iHour.Move(xcenter - (int)(png_hours.Center.X*compat), ycenter- (int)(png_hours.Center.Y*compat));
				iHour.Resize((int)(png_hours.Width*compat), (int)(png_hours.Height*compat));
			}
			if (bMinutes && png_minutes != null) {
				iMinutes.Move(xcenter - (int)(png_minutes.Center.X*compat), ycenter - (int)(png_minutes.Center.Y*compat));
				iMinutes.Resize((int)(png_minutes.Width*compat), (int)(png_minutes.Height*compat));
			}
			if (bSeconds && png_seconds != null) {
				iSeconds.Move(xcenter - (int)(png_seconds.Center.X*compat), ycenter - (int)(png_seconds.Center.Y*compat));
				iSeconds.Resize((int)(png_seconds.Width*compat), (int)(png_seconds.Height*compat));
			}
			if (dot!=null) {
				// The dot is centred on the whole control, not on MyImage.
				iDot.Move((int)((Width-dot.Width*compat)/2) ,(int)((Height-dot.Height*compat)/2) );
				iDot.Resize( (int)(dot.Width*compat), (int)(dot.Height*compat));
			}
		}
	}
}
