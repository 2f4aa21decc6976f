/*
 * Base for lightweight controls that are drawn onto a shared Graphics instead of being window
 * controls. It keeps position and size, raises events for resize, invalidation, value change and
 * the mouse, and tracks whether the mouse is pressed on it. Subclasses supply Paint, which
 * receives the summed offset of all parent containers to add to X and Y. Hosts pass points in the
 * parent's coordinate space; MouseDown sets MouseIsDown and MouseUp clears it.
 */
using System;
using System.Drawing;
namespace ThrottleControls.Controls
{
    public abstract class TLControl : IDisposable
    {
        private int x = 0;
        private int y = 0;
        private int width = 0;
        private int height = 0;
        private bool visible = true;
        private int marginX = 0;
        private int marginY = 0;
        private int paddingX = 0;
        private int paddingY = 0;
        private bool handleDragging = false;
        private bool mouseIsDown = false;
        private object tag = null;
        private string name = "";
        private Color foreColor = Color.Black;
        private Color foreSelectedColor = Color.DarkGreen;
        private Font font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);

        #region Events

        public event EventHandler Resized;
        public event EventHandler Invalidated;
        public event System.Windows.Forms.MouseEventHandler Clicked;
        public event EventHandler Changed;
        public event System.Windows.Forms.MouseEventHandler MouseDownEvent;
        public event System.Windows.Forms.MouseEventHandler MouseUpEvent;
        public event System.Windows.Forms.MouseEventHandler MouseMoveEvent;

        #endregion

        public abstract void Paint(Graphics g, Point offset);

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        /// <summary>
        /// Resized fires only when the value really changes, so handlers that set the same size
        /// again do not loop.
        /// </summary>
        public int Width { get { return width; } set
        {
            if (width != value)
            {
                width = value;
                if (Resized != null) Resized(this, new EventArgs());
            }
        }
        }
        public int Height { get { return height; } set {
            if (height != value)
            {
                height = value;
                if (Resized != null) Resized(this, new EventArgs());
            }
        }}

        public int Bottom { get { return Top + Height; } }
        public int Top { get { return Y; } }
        public int Left { get { return X; } }
        public int Right { get { return Left + Width; } }

        public Rectangle Bounds { get { return new Rectangle(X, Y, Width, Height); } }
        public Point Position { get { return new Point(X, Y); } }
        /// <summary>
        /// Unlike the X and Y setters, this raises Invalidated, and only when the position changed.
        /// </summary>
        internal void Move(int X,int Y) {
            if (this.y != Y || this.x != X)
            {
                this.y = Y;
                this.x = X;
                Invalidate();
            }
        }
        public bool Visible { get { return visible; } set { visible = value; } }

        public int MarginX { get { return marginX; } set { marginX = value; } }
        public int MarginY { get { return marginY; } set { marginY = value; } }
        /// <summary>
        /// Padding changes call NeedsResize, which does nothing here and is left for subclasses to
        /// override.
        /// </summary>
        public int PaddingX { get { return paddingX; } set { paddingX = value; NeedsResize(); } }
        public int PaddingY { get { return paddingY; } set { paddingY = value; NeedsResize(); } }

        public virtual bool HandleDragging { get { return handleDragging; } set { handleDragging = value; } }
        public bool MouseIsDown { get { return mouseIsDown; } }
        public virtual void MouseDown(Point p)
        {
            mouseDownPoint = p;
            mouseIsDown = true;
            // The event always reports one left-button press at p, whatever button the host saw.
            if (MouseDownEvent != null) MouseDownEvent(this, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0));
            Invalidate();
        }
        /// <summary>
        /// Edges are exclusive: for Bounds (0,0,10,10), the points (0,5) and (10,5) are outside and
        /// (1,5) is inside. p must be in the parent's space, like X and Y.
        /// </summary>
        internal bool Contains(Point p)
        {
            return p.X > Left && p.Y > Top && p.X < Right && p.Y < Bottom;
        }
        public virtual void MouseUp(Point p)
        {
            mouseIsDown = false;
            if (MouseUpEvent != null) MouseUpEvent(this, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0));
            Invalidate();
        }
        public object Tag { get { return tag; } set { tag = value; } }
        public string Name { get { return name; } set { name = value; } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; } }
        public Color ForeSelectedColor { get { return foreSelectedColor; } set { foreSelectedColor = value; } }
        public Font Font { get { return font; } set { if (font != value) { font = value; NeedsResize(); } } }
        /// <summary>
        /// Returns false here; containers treat true as handled and stop passing the move to
        /// further children.
        /// </summary>
        public virtual bool MouseMove(Point p) {
            if (MouseMoveEvent != null) MouseMoveEvent(this, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0));
            return false;
        }
        public virtual void Click(Point p) {
            if (Clicked != null) Clicked(this, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0));
        }
        /// <summary>
        /// This only signals the need to repaint; the drawing is left to whoever handles
        /// Invalidated, such as a parent container that passes it on.
        /// </summary>
        public void Invalidate() { if (Invalidated != null) Invalidated(this, new EventArgs()); }
        protected virtual void NeedsResize() {
        }
        string value = "";
        
        /// <summary>
        /// Changed fires only when the new text differs from the current one. The initial text is
        /// empty.
        /// </summary>
        public string Value { get { return value; } set { if (Value != value) { this.value = value; if (Changed != null) Changed(this, new EventArgs()); } } }
        private Point mouseDownPoint;

        /// <summary>
        /// Dropping every subscriber lets handlers and their owners be released; after this the
        /// control raises no events.
        /// </summary>
        public virtual void Dispose()
        {
            Resized = null;
            Invalidated = null;
            Clicked = null;
            Changed = null;
            MouseDownEvent = null;
            MouseUpEvent = null;
            MouseMoveEvent = null;
        }
    }
}
