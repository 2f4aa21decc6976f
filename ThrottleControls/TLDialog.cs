/*
 * Hosts one panel of lightweight controls in a form and paints it through an off-screen bitmap.
 * When the panel is taller than the client area, a scroll bar is added on the right. Mouse input
 * is shifted into panel coordinates and passed on; a press becomes a click only if the pointer
 * stayed within a drag threshold, and otherwise moves are forwarded as a drag. The panel and a
 * Kinetic object built in OnLoad follow the client size, and closing disposes the bitmap, the
 * Kinetic object and the panel, then removes the handlers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ThrottleControls
{
    public class TLDialog : Form
    {
        MainMenu mainMenu1;
        private System.ComponentModel.IContainer components = null;
        ThrottleControls.Movement.Kinetic kin;
        Controls.TLPanel panel = new ThrottleControls.Controls.TLPanel();
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new MainMenu();
            this.Menu = mainMenu1;
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Text = "TLDialog";            
            this.AutoScroll = true;
        }
        public float Scale = 1;

        #endregion

        #endregion
        public ThrottleControls.Controls.TLPanel MainPanel { get { return panel; } }
        public TLDialog()
        {
            MinimizeBox = false;
            Graphics gr = this.CreateGraphics();
            // The factor is 192 divided by the horizontal DPI: 2 at 96 DPI and 1 at 192. Lengths
            // written below as n/Scale therefore become n/2 pixels at 96 DPI and n pixels at 192,
            // keeping the same physical size.
            Scale = 192f / gr.DpiX;
            gr.Dispose();
            RS.Scale(Scale);
            this.Closed += new EventHandler(TLDialog_Closed);
            InitializeComponent();
        }

        void TLDialog_Closed(object sender, EventArgs e)
        {
            if (backbuffer != null)
            {
                backbuffer.Dispose();
            }
            foreach (ThrottleControls.Controls.TLControl tlc in Controls)
                tlc.Dispose();
            if (kin != null) kin.Dispose();
            panel.Dispose();
            this.Resize -= new EventHandler(TLDialog_Resize);
            panel.Invalidated -= new EventHandler(panel_Invalidated);
            this.Closed -= new EventHandler(TLDialog_Closed);
        }

        protected override void OnLoad(EventArgs e)
        {
            this.Resize += new EventHandler(TLDialog_Resize);
            // Created here rather than in the constructor so the client size is known; resize
            // events are only acted on once it exists.
            kin = new ThrottleControls.Movement.Kinetic(panel, new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height));
            panel.Invalidated += new EventHandler(panel_Invalidated);
            LoadBackBuffer();
            base.OnLoad(e);
        }

        void panel_Invalidated(object sender, EventArgs e)
        {
            this.Invalidate();
        }
        /// <summary>
        /// Vertical offset subtracted from every pointer Y and passed as the paint offset, so panel
        /// coordinates are form coordinates shifted by it.
        /// </summary>
        int Y=0;
        bool mousedown = false;
        bool mouseMoving = false;
        bool mouseMovingY = false;
        Point downPoint;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseMoving = false;
            mouseMovingY = false;
            mousedown = true;
            downPoint = new Point(e.X, e.Y);
            base.OnMouseDown(e);
            panel.MouseDown(new Point(e.X, e.Y - Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mousedown = false;
            base.OnMouseUp(e);
            // A drag is not a click. Click must come before MouseUp because containers route Click
            // to children still marked as pressed, and MouseUp clears that mark.
            if (!mouseMoving)
            {
                panel.Click(new Point(e.X, e.Y - Y));
            }
            panel.MouseUp(new Point(e.X, e.Y - Y));
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mousedown)
            {
                if (!mouseMoving)
                {
                    // Movement latches once either axis passes 40/Scale pixels from the press (20
                    // pixels at 96 DPI). Until then, small jitters are neither forwarded nor
                    // repainted.
                    mouseMovingY = Math.Abs(e.Y - downPoint.Y) > 40/Scale;
                    mouseMoving = (Math.Abs(e.X - downPoint.X) > 40 / Scale || mouseMovingY);
                }
                if (mouseMoving)
                {
                    downPoint.Y = e.Y;
                    this.Invalidate();
                    base.OnMouseMove(e);
                    panel.MouseMove(new Point(e.X, e.Y - Y));
                }
            }
        }
        Bitmap backbuffer = null;
        /// <summary>
        /// Sizes the panel to the client area and replaces the bitmap. A zero-sized client area
        /// leaves the bitmap null, and OnPaint then only clears the screen.
        /// </summary>
        void LoadBackBuffer()
        {
            panel.Width = this.ClientRectangle.Width;
            panel.Height = this.ClientRectangle.Height;
            if (backbuffer != null)
            {
                backbuffer.Dispose();
                backbuffer = null;
            }
            if (this.ClientRectangle.Width>0 && this.ClientRectangle.Height > 0)
            {
                backbuffer = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
        }

        void TLDialog_Resize(object sender, EventArgs e)
        {
            // Resizes before OnLoad are ignored. After it, the Kinetic object gets the new bounds
            // and the bitmap is rebuilt at the new size.
            if (kin != null)
            {
                kin.Container = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
                LoadBackBuffer();
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (backbuffer == null)
            {
                e.Graphics.Clear(Color.FromArgb(56, 55, 60));
            }
            else
            {
                // All drawing goes to the bitmap first and is copied to the screen in one
                // DrawImage call.
                lock(backbuffer)
                {
                    Graphics gr = Graphics.FromImage(backbuffer);
                    Rectangle r = this.ClientRectangle;
                    gr.Clip = new Region(r);
                    gr.Clear(Color.FromArgb(56, 55, 60));
                    if (MainPanel.Height > this.ClientSize.Height)
                    {
                        // The panel is narrowed to leave room for the scroll bar, which is
                        // 10/Scale pixels wide (5 at 96 DPI).
                        MainPanel.Width = this.ClientSize.Width - (int)(10/Scale);
                    }
                    panel.Paint(gr, new Point(0, Y));
                    if (MainPanel.Height > this.ClientSize.Height)
                    {
                        Rectangle r2 = new Rectangle();
                        r2.Width = (int)(10/Scale);
                        r2.X = this.ClientSize.Width - r2.Width;
                        r2.Height = this.ClientSize.Height;
                        r2.Y = 0;
                        SolidBrush bar = new SolidBrush(Color.DarkGray);
                        gr.FillRectangle(bar, r2);
                        bar.Dispose();
                        // The thumb height is the visible share of the panel, and its top follows
                        // the panel's negative Y. For example, client height 300, panel height 600
                        // and panel Y -150 give a thumb 150 high at 75.
                        r2.Height = r2.Height * this.ClientSize.Height / MainPanel.Height;
                        r2.Y = -MainPanel.Y * this.ClientSize.Height / MainPanel.Height;
                        SolidBrush thumb = new SolidBrush(Color.LightGray);
                        gr.FillRectangle(thumb, r2);
                        thumb.Dispose();
                    }
                    gr.Dispose();
                    e.Graphics.ResetClip();
                    e.Graphics.DrawImage(backbuffer, 0, 0);
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
