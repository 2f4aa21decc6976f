/*
 * Stacks its children top to bottom from PaddingY and stretches each to the panel width minus
 * PaddingX on both sides. Its height ends PaddingY below the last child, and layout reruns on add,
 * child resize and own resize.
 */
using System;

namespace ThrottleControls.Controls
{
    public class TLVerticalPanel : TLContainer
    {
        public TLVerticalPanel() {
            Resized += new EventHandler(TLVerticalPanel_Resized);
        }

        void TLVerticalPanel_Resized(object sender, EventArgs e)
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
            if (compacting) return;
            compacting = true;
            int Y = PaddingY;
            foreach (TLControl tlc in Controls)
            {
                tlc.X = PaddingX;
                // Setting a child's width raises that child's Resized and so calls Compact again,
                // which the compacting flag turns away. With PaddingY 5 and children 20 and 30
                // high, Y goes 5, 25, 55 and Height becomes 60.
                tlc.Width = Width - 2 * PaddingX;
                tlc.Y = Y;
                Y = tlc.Bottom;
            }
            Height = Y + PaddingY;
            compacting = false;
        }
    }
}
