/*
 * Holds child controls in a list and forwards painting and mouse input to them, turning parent
 * coordinates into its own by subtracting its X and Y. A child raising Invalidated makes the
 * container invalidate itself, so repaint requests climb to the host. Click, move and release are
 * routed by each child's MouseIsDown flag, so a child only gets them after MouseDown reached it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
namespace ThrottleControls.Controls
{
    public abstract class TLContainer : TLControl
    {
        List<TLControl> controls = new List<TLControl>();
        public List<TLControl> Controls { get { return controls; } }
        public override void Paint(Graphics g, Point offset)
        {
            // The clip is moved into the parent's space and cut to this container's bounds. With
            // offset (0,0), Bounds (10,20,50,50) and a clip of (0,0,100,100), that gives
            // (10,20,50,50), which becomes (0,0,50,50) in child coordinates.
            RectangleF vr = g.ClipBounds;
            Rectangle visibleRect = new Rectangle((int)vr.X, (int)vr.Y, (int)vr.Width, (int)vr.Height);
            visibleRect.Offset(-offset.X, -offset.Y);
            visibleRect.Intersect(Bounds);
            if (!visibleRect.IsEmpty)
            {
                visibleRect.Offset(-X, -Y);
                offset = new Point(offset.X + X, offset.Y + Y);
                foreach (TLControl tlc in Controls)
                    if (tlc.Visible && visibleRect.IntersectsWith(tlc.Bounds)) tlc.Paint(g, offset);
            }
        }
        public override void Click(Point p)
        {
            base.Click(p);
            p.Offset(-X, -Y);
            TLControl ctlMouseDown = null;
            // There is no break, so the last matching child wins; that is the one painted last and
            // therefore drawn on top.
            foreach (TLControl ctl in Controls)
                if (ctl.Visible && ctl.Contains(p) && ctl.MouseIsDown)
                {
                    ctlMouseDown = ctl;
                }

            if (ctlMouseDown != null)
                ctlMouseDown.Click(p);
        }
        public override bool MouseMove(Point p)
        {
            bool result = false;
            p.Offset(-X, -Y);
            foreach (TLControl ctl in Controls)
                if (ctl.Visible && ctl.MouseIsDown)
                {
                    result |= ctl.MouseMove(p);
                    if (result) break;
                }
            // No pressed child handled the move, so the point goes back to parent coordinates for
            // the base handler.
            if (!result)
            {
                p.Offset(X, Y);
                result = base.MouseMove(p);
            }
            return result;
        }
        public override void MouseDown(Point p)
        {
            base.MouseDown(p);
            p.Offset(-X, -Y);
            TLControl ctlMouseDown = null;
            foreach (TLControl ctl in Controls)
                if (ctl.Visible && ctl.Contains(p))
                {
                    ctlMouseDown = ctl;
                }

            if (ctlMouseDown != null)
                ctlMouseDown.MouseDown(p);
        }
        public override void MouseUp(Point p)
        {
            base.MouseUp(p);
            TLControl ctlMouseDown = null;
            // The child is found by its pressed state rather than by position, so the release
            // reaches it even after the pointer has left it.
            foreach (TLControl ctl in Controls)
                if (ctl.MouseIsDown)
                {
                    ctlMouseDown = ctl;
                    break;
                }
            if (ctlMouseDown != null)
                ctlMouseDown.MouseUp(p);
        }

        public virtual void Add(TLControl tlc) { Controls.Add(tlc); tlc.Invalidated += new EventHandler(tlc_Invalidated); }

        void tlc_Invalidated(object sender, EventArgs e)
        {
            Invalidate();
        }

        public virtual void Compact() {
        }

        public override void Dispose()
        {
            foreach (TLControl tlc in Controls)
                tlc.Dispose();
            base.Dispose();
        }
    }
}
