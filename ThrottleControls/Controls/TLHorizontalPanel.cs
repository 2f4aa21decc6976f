/*
 * Lays its children out in one row from PaddingX, each starting at the previous one's right edge.
 * Its height becomes the tallest child plus PaddingY on both sides, and layout reruns on add, on
 * child resize and on its own resize.
 */
using System;

namespace ThrottleControls.Controls
{
    public class TLHorizontalPanel : TLContainer
    {
        public TLHorizontalPanel() {
            Resized += new EventHandler(TLHorizontalPanel_Resized);
        }

        void TLHorizontalPanel_Resized(object sender, EventArgs e)
        {
            Compact();
        }
        public override void Add(TLControl tlc)
        {
            base.Add(tlc);
            tlc.Resized += new EventHandler(tlc_Resized);
            Compact();
        }

        void tlc_Resized(object sender, EventArgs e)
        {
            Compact();
        }
        bool compacting = false;
        public override void Compact() {
            // Setting Height raises Resized, which calls Compact again; this flag makes that
            // nested call return at once. For example, PaddingY 4 with children 20 and 30 high
            // gives Height 38.
            if (compacting) return;
            compacting = true;
            int X = PaddingX;
            int maxHeight = 0;
            foreach (TLControl tlc in Controls)
            {
                tlc.X = X;
                tlc.Y = PaddingY;
                X = tlc.Right;
                maxHeight = Math.Max(maxHeight, tlc.Height);
            }
            Height = maxHeight + 2 * PaddingY;
            compacting = false;
        }
    }
}
