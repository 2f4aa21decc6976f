/*
 * Paints a text value inside its bounds and can resize itself to fit the measured text. Changing
 * Value or TextFont queues a one-shot BeforePaint handler that measures the text and resizes the
 * chosen axes. When drawing directly to an OGL graphics, Paint uses a cached glyph run, which is
 * dropped after a change of value, font, format or size. On any other graphics it draws with
 * DrawString and a lazily built StringFormat.
 */
using System.Drawing;
using ThrottleLibrary.model.style;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.inst
{
    public class Text : RootObject
    {
        /// <summary>
        /// Cached glyph layout for the current value, font, format and size; null makes the next
        /// OpenGL paint build it again.
        /// </summary>
        OpenGLES.GlyphRun run = null;
        
        string value;
        public string Value
        {
            set
            {
                // Only a real change queues measuring and drops the run, so setting the same
                // string again does nothing.
                if (this.value != value)
                {
                    this.BeforePaint += new TLPaintEventHandler(Text_BeforePaint);
                    this.value = value;
                    run = null;
                }
            }
            get
            {
                return this.value;
            }
        }


        bool autosizeHeight = true;
        public bool AutosizeHeight
        {
            set 
            {
                autosizeHeight = value;   
            }
            get
            {
                return this.autosizeHeight;
            }
        }
        bool autosizeWidth = true;
        public bool AutosizeWidth
        {
            set
            {
                this.autosizeWidth = value;
            }
            get
            {
                return this.autosizeWidth;
            }
        }

        Font textFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);        
        public Font TextFont
        {
            get
            {
                return textFont;
            }
            set
            {
                textFont = value;
                // As with a new value: the next paint measures it again and rebuilds the run.
                this.BeforePaint -= new TLPaintEventHandler(Text_BeforePaint);
                this.BeforePaint += new TLPaintEventHandler(Text_BeforePaint);
                run = null;
            }
        }

        private System.Drawing.StringFormat sformat;

        /// <summary>
        /// Built on first use from Format and Alignment. Alignment updates it in place, while a new
        /// Format disposes it so the next read rebuilds it.
        /// </summary>
        protected System.Drawing.StringFormat StringFormat
        {
            get
            {
                if (sformat == null)
                {
                    sformat = new System.Drawing.StringFormat(this.Format); 
                    sformat.Alignment = this.Alignment;
                }
                return sformat;
            }
        }

        Brush textColor = new SolidBrush(Color.Red);
        public Brush TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                // A replaced brush is disposed, and the current one is disposed along with this
                // object, so the brush set here belongs to it.
                if (textColor != value)
                {
                    textColor.Dispose();
                    textColor = value;
                }
            }
        }

        StringAlignment alignment;
        public StringAlignment Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
                if (sformat != null)
                {
                    sformat.Alignment = value;
                }
            }
        }

        StringFormatFlags format;
        public StringFormatFlags Format
        {
            get
            {
                return this.format;
            }
            set
            {
                this.format = value;
                run = null;
                if (this.sformat != null)
                {
                    sformat.Dispose();
                    sformat = null;
                }
            }
        }

        public Text() : base()
        {
            this.Paint +=new TLPaintEventHandler(Text_Paint);
            this.Disposed +=new TLEventHandler(Text_Disposed);
            this.Resized += new TLResizedEventHandler(Text_Resized);
        }

        void Text_Resized(RootObject sender, TLResizedEventArgs args)
        {
            run = null;
        }

        void Text_BeforePaint(RootObject sender, TLPaintEventArgs args)
        {
            // Example: a measured size of 57.8 x 13.2 with only AutosizeWidth gives Resize(57,
            // Height), because the cast truncates.
            if (AutosizeHeight || AutosizeWidth)
            {
                SizeF size = args.G.MeasureString(Value, TextFont);
                Resize( AutosizeWidth ? (int)size.Width : Width, AutosizeHeight ? (int)size.Height: Height);
            }
            // Unsubscribes itself, so measuring happens once per queued change.
            this.BeforePaint -= new TLPaintEventHandler(Text_BeforePaint);
        }

        void Text_Disposed(RootObject sender, TLEventArgs args)
        {
            TextColor.Dispose();
        }

        /// <summary>
        /// Reused on every paint and refilled from the current position, offset and size.
        /// </summary>
        RectangleF rfAux= new RectangleF();
        void Text_Paint(RootObject sender, TLPaintEventArgs args)
        {
            if (value != null && value.Length > 0)
            {
                rfAux.X = X + args.OffSet.X;
                rfAux.Y = Y + args.OffSet.Y;
                rfAux.Width = Width;
                rfAux.Height = Height;
                if (GlobalSettings.UseDirectDraw && args.G is ThrottleLibrary.Util.Images.OGLGraphics )
                {
                    ThrottleLibrary.Util.Images.OGLGraphics oGlScreen = args.G as ThrottleLibrary.Util.Images.OGLGraphics;
                    if ( run == null )
                    {
                        // The run is built for the current width and height, which is why
                        // Text_Resized clears it.
                        run = oGlScreen.GetGlyph(Value, StringFormat, TextFont, new Size(Width,Height));
                    }

                    if (run != null)
                    {
                        oGlScreen.DrawString(run, TextColor, rfAux);                        
                    }
                }
                else
                {
                    args.G.DrawString(Value, TextFont, TextColor, rfAux, StringFormat);
                }
            }
        }
    }
}
