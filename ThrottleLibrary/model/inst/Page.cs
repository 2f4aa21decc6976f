/*
 * Tracks which part of a page needs painting. Each Invalidated event grows dirtyRect to the
 * bounding box of all rectangles since the last render, or sets it to the whole bounds in
 * FullUpdate mode. Render runs when something is dirty or the FPS display is on. It runs
 * BeforePaint clipped to the page bounds, then Paint clipped to the dirty rectangle, or to the
 * bounds when showing FPS. It then clears the dirty state and returns the clip used, or null when
 * nothing was drawn.
 */
using System;
using System.Drawing;
using ThrottleLibrary.Util.Images;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.inst
{
    public class Page : Panel
    {
        public bool HasDirty
        {
            get
            {
                return hasDirty;
            }
        }

        Region dirty = new Region();
        bool fullUpdate= false;
        public bool FullUpdate
        {
            get
            {
                return fullUpdate;
            }
            set
            {
                fullUpdate = value;
            }
        }
        public Page()
            : base()
        {
            this.Invalidated += new TLInvalidatedEventHandler(Page_Invalidated);
            dirty.MakeInfinite();
        }

        bool hasDirty = false;
        Rectangle dirtyRect = new Rectangle();

        void Page_Invalidated(RootObject sender, TLEventArgs args, Rectangle rect)
        {
            if (FullUpdate)
            {
                // In full-update mode, the first invalidation takes the whole bounds and later
                // ones leave it as it is.
                if (!hasDirty)
                {
                    dirtyRect = this.Bounds;
                }
            }
            else
            {
                if (!hasDirty)
                {

                    this.dirtyRect.X = rect.X;
                    this.dirtyRect.Y = rect.Y;
                    this.dirtyRect.Width = rect.Width;
                    this.dirtyRect.Height = rect.Height;
                }
                else
                {
                    // Bounding box of both rectangles: dirty (10,10,20,20) and new (25,5,10,10)
                    // give left 10, top 5, right 35, bottom 30, so (10,5,25,25).
                    int minX = Math.Min(rect.X, dirtyRect.X);
                    int minY = Math.Min(rect.Y, dirtyRect.Y);
                    int maxR = Math.Max(rect.Right, dirtyRect.Right);
                    int maxB = Math.Max(rect.Bottom, dirtyRect.Bottom);
                    dirtyRect.X = minX;
                    dirtyRect.Y = minY;
                    dirtyRect.Width = maxR - minX;
                    dirtyRect.Height = maxB - minY;
                }
            }
            hasDirty = true;
        }

        Region clip = new Region();
        public Region Render(ThrottleLibrary.Util.ITLGraphics tlg)
        {
            // The region returned is one of the page's own reused fields, so the next call changes
            // it.
            Region retVal = null;
            if (hasDirty || GlobalSettings.ShowFPS )
            {
                clip.MakeEmpty();
                clip.Union(this.Bounds);
                tlg.Clip = clip;
                this.Action_BeforePaint(new TLPaintEventArgs(tlg));
                

                if (GlobalSettings.ShowFPS)
                {
                    // Infinite intersected with the bounds is the bounds, so the whole page is
                    // repainted while FPS is shown.
                    clip.MakeInfinite();
                    clip.Intersect(this.Bounds);

                    tlg.Clip = clip;
                    retVal = clip;
                }
                else
                {
                    dirty.MakeEmpty();
                    dirty.Union(dirtyRect);
                    tlg.Clip = dirty;
                    retVal = dirty;
                }

                this.Action_Paint(new TLPaintEventArgs(tlg));
                this.hasDirty = false;
                this.CleanDirtyStatus();
            }

            return retVal;
        }
    }
}
