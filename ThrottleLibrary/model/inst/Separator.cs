/*
 * Draws a horizontal or vertical separator line with an optional label, and sizes itself before
 * painting. Setting Direction or Name, or resizing, subscribes a one-shot BeforePaint handler.
 * That handler measures the label and sets the width (vertical) or height (horizontal) to the text
 * size plus 3 pixels, or to 2 pixels without a label. For plain graphics it also pre-renders the
 * vertical label into a rotated bitmap. The handler then unsubscribes itself and sets Dock to
 * Full. Paint draws the line one pixel in from the edge, then the label: rotated through the
 * extended graphics' rotation when available, otherwise from the cached bitmap.
 */
using System;
using ThrottleLibrary.Util;
using System.Drawing;
using System.Drawing.Imaging;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.model.inst
{
    public class Separator : RootObject 
    {
        SizeF sf;
        Bitmap bm;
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
            }
        }

        /// <summary>
        /// Assigning a different brush disposes the previous one, so the brush in use when the
        /// separator is replaced must not be used elsewhere.
        /// </summary>
        Brush textColor = new SolidBrush(Color.Red);
        public Brush TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                if (textColor != value)
                {
                    textColor.Dispose();
                    textColor = value;
                }
            }
        }

        Color lineColor =  Color.White;
        public Color LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                if (lineColor != value)
                {
                    lineColor = value;
                }
            }
        }

        private void freeResources()
        {
            if (bm != null)
            {
                bm.Dispose();
            }
            bm = null;
        }

        public Separator()
        {
            this.Disposed += new TLEventHandler(Separator_Disposed);
            this.Paint += new TLPaintEventHandler(Separator_Paint);
            this.Resized += new TLResizedEventHandler(Separator_Resized);
            this.AutoSize = false;
        }

        void Separator_Resized(RootObject sender, TLResizedEventArgs args)
        {
            // Each resize, direction change or name change adds a subscription, and each run of
            // the sizing handler removes one.
            this.BeforePaint += new TLPaintEventHandler(Separator_BeforePaint);
        }

        void Separator_BeforePaint(RootObject sender, TLPaintEventArgs args)
        {
            // Nothing is sized until a direction has been set.
            if (direction >= 0)
            {
                
                // Dock is None while Width or Height is changed, and set to Full at the end.
                this.Dock = ThrottleLibrary.model.Dock.None;

                if (Name != null && Name.Length > 0)
                {
                    sf = args.G.MeasureString(Name, this.TextFont);

                    if (direction == ThrottleLibrary.model.macros.Separator.VERTICAL)
                    {
                        if (args.G is ThrottleLibrary.Util.ITLGraphicsExt)
                        {
                            // The extended graphics draw the label rotated at paint time, so the
                            // width needs only the text's height plus 3.
                            this.Width = (int)sf.Height + 3;
                        }
                        else
                        {

                            // The cached bitmap is rebuilt when it is missing or its size differs
                            // from the measured text.
                            if (bm == null || bm.Width != sf.Width || bm.Height != sf.Height)
                            {
                                freeResources();

                                bm = new Bitmap((int)sf.Width, (int)sf.Height, PixelFormat.Format32bppArgb);
                                Graphics g = Graphics.FromImage(bm);
                                // The background is left transparent, not filled with a colour
                                // to key out: this runtime smooths the letters' edges into it.

                                g.DrawString(Name, TextFont, TextColor, 0, 0);

                                // Rotating by 270 degrees makes the label read vertically; the
                                // unrotated bitmap is disposed, and the rotated one's width plus 3
                                // becomes the separator's width.
                                Bitmap rotada = GraphicHelper.Bitmap_Rotate(270, 0, bm);
                                bm.Dispose();
                                bm = rotada;
                            }
                            Width = bm.Width + 3;
                        }
                    }
                    else if (direction == ThrottleLibrary.model.macros.Separator.HORIZONTAL)
                    {
                        Height = (int)sf.Height + 3;
                    }
                }
                else
                {
                    if (direction == ThrottleLibrary.model.macros.Separator.VERTICAL)
                    {
                        Width = 2;
                    }
                    else if (direction == ThrottleLibrary.model.macros.Separator.HORIZONTAL)
                    {
                        Height = 2;
                    }
                }
                this.BeforePaint -= new TLPaintEventHandler(Separator_BeforePaint);
                this.Dock = ThrottleLibrary.model.Dock.Full;
            }
            
        }

        void Separator_Disposed(RootObject sender, TLEventArgs args)
        {
            freeResources();
        }

        void Separator_Paint(RootObject sender, TLPaintEventArgs args)
        {
            // The drawing position is the separator's own position plus the offset passed down by
            // its parents.
            int xx = this.X + args.OffSet.X;
            int yy = this.Y + args.OffSet.Y;


           if (direction == ThrottleLibrary.model.macros.Separator.VERTICAL)
           {
                args.G.DrawLine(new Pen(LineColor), xx + 1, yy +1, xx + 1, yy + this.Height-2);


                if (args.G is ITLGraphicsExt)
                {
                    ITLGraphicsExt gr = args.G as ITLGraphicsExt;
                                        
                    // The current rotation and both centres are saved so they can be restored
                    // after the label is drawn.
                    float rotAux = gr.Rotation;
                    Point rCenterAux = gr.RotationCenter;
                    Point rCenterAux2 = gr.RotationCenterOrig;
                    Point p = new Point(xx + Width / 2, yy  + Height / 2 );
                    double rad = rotAux * Math.PI / 180;
                    // The centre is the separator's middle rotated by the current angle: at 0
                    // degrees it stays at p; at 90 degrees (10,20) maps to (-20,10).
                    gr.RotationCenter = new Point((int)(p.X * Math.Cos(rad) - p.Y * Math.Sin(rad)), (int)(p.X * Math.Sin(rad) + p.Y * Math.Cos(rad)));
                    gr.RotationCenterOrig = p;
                    // Turns the label a quarter turn from the current angle and centres its
                    // measured rectangle on the separator.
                    gr.Rotation = rotAux + (-90);
                    RectangleF r = new RectangleF(xx + (Width - sf.Width) / 2, yy + (Height - sf.Height)/2, sf.Width, sf.Height );
                    gr.DrawString(Name, TextFont, TextColor, r, new StringFormat());
                    gr.Rotation = rotAux;                    
                    gr.RotationCenter = rCenterAux;
                    gr.RotationCenterOrig = rCenterAux2;
                }
                else
                {
                    if (bm != null)
                    {
                        // The bitmap sits one pixel from the left, centred vertically, and magenta
                        // pixels are keyed out when it is drawn.
                        Rectangle r = new Rectangle(xx + 1, yy + (Height - bm.Height) / 2, bm.Width, bm.Height);
                        ImageAttributes ia = new ImageAttributes();
                        ia.SetColorKey(Color.Magenta, Color.Magenta);
                        args.G.DrawImage(bm, r, 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, ia);
                    }
                }
           }
           else if(direction == ThrottleLibrary.model.macros.Separator.HORIZONTAL )
           {
                args.G.DrawLine(new Pen(LineColor), xx + 1, yy+1, xx + Width-2, yy+1);

                if ( Name != null && Name.Length > 0 )
                {
                    // The label is centred across the width and drawn 2 pixels down, just under
                    // the line at 1 pixel.
                    RectangleF r = new RectangleF(xx + (Width - sf.Width) / 2, yy + 2, sf.Width, sf.Height);
                    args.G.DrawString(Name, TextFont, TextColor, r, new StringFormat());
                }
           }
        }

        /// <summary>
        /// -1 means no direction; other values are compared with the VERTICAL and HORIZONTAL
        /// constants of the macro Separator.
        /// </summary>
        int direction = -1;
        public int Direction
        {
            get
            {
                return direction;
            }
            set
            {
                if (direction != value)
                {
                    direction = value;
                    this.BeforePaint += new TLPaintEventHandler(Separator_BeforePaint);
                }
            }
        }

        string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;

                this.BeforePaint += new TLPaintEventHandler(Separator_BeforePaint);
            }
        }
    }
}
