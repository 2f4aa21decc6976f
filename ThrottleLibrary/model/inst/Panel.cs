/*
 * Adds auto-sizing to a container: when AutoSize is on, the panel fits itself to its children on
 * load and whenever a child is added, removed, moved or resized.
 */
using System;

namespace ThrottleLibrary.model.inst
{
    public class Panel : IContainer
    {
        public Panel()
            : base()
        {
            Load += new TLEventHandler(Panel_Load);
            ItemAdded += new TLIteamAddedHandler(Panel_ItemAdded);
            ItemRemoved += new TLIteamAddedHandler(Panel_ItemRemoved);

        }
        void Panel_Load(RootObject sender, TLEventArgs args)
        {
            if (AutoSize) EnsureSize();
             // Runs once, because the handler unsubscribes itself after the first load.
             Load -= new TLEventHandler(Panel_Load);
        }

        void Panel_ItemAdded(RootObject sender, TLItemAddedArgs args)
        {
            // Tracks the child's size and position so later changes also refit the panel; the
            // ItemRemoved handler unsubscribes the same handlers.
            args.Item.Resized += new TLResizedEventHandler(sender_Resized);
            args.Item.Moved += new TLMovedEventHandler(sender_Moved);
            if (AutoSize && Loaded) EnsureSize();
        }

        void Panel_ItemRemoved(RootObject sender, TLItemAddedArgs args)
        {
            args.Item.Resized -= new TLResizedEventHandler(sender_Resized);
            args.Item.Moved -= new TLMovedEventHandler(sender_Moved);
            if (AutoSize && Loaded) EnsureSize();
        }


        void sender_Moved(RootObject sender, TLMovedEventArgs args)
        {
            if (AutoSize) EnsureSize();
        }

        void sender_Resized(RootObject sender, TLResizedEventArgs args)
        {
            if (AutoSize) EnsureSize();
        }


        /// <summary>
        /// Takes the largest right and bottom edges of children not docked to fill. Width-docked
        /// children are left out of the width, height-docked ones out of the height, and centred
        /// ones count only their size. If no child gives a positive extent the current size is
        /// kept, so a panel holding only a Dock.Full child keeps its size.
        /// </summary>
        void EnsureSize()
        {
            int w = 0; int h = 0;
            foreach (RootObject obj in Items)
            {
                if (obj.Dock != Dock.Full) {
                    if (obj.Dock != Dock.Width) {
                        if ((obj.Anchor & Anchor.Center) == Anchor.Center && (obj.Anchor & Anchor.CenterX) == Anchor.CenterX){
                            w = Math.Max(obj.Width, w);
                        }else w = Math.Max(obj.Right, w);
                    }
                    if (obj.Dock != Dock.Height) {
                        if ((obj.Anchor & Anchor.Center) == Anchor.Center && (obj.Anchor & Anchor.CenterX) == Anchor.CenterX) {
                            h = Math.Max(obj.Height, h);
                        } else h = Math.Max(obj.Bottom, h);
                    
                    
                    }
                }
            }
            if (w <= 0) w = Width;
            if (h <= 0) h = Height;
            Resize(w, h);
        }
    }
}
