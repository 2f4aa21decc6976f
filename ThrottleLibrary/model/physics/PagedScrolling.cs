/*
 * Snaps dragged contents to page boundaries. MouseDown records where the drag began. MouseUp picks
 * a target page on each axis and animates there with a GoToMovement whose Time is 300. Every Moved
 * event repositions the bounded item using the base class's scroll percentages. Positions are zero
 * or negative, with page n at minus n times the container's size.
 */
using System;
using ThrottleLibrary.model.physics.movements;

namespace ThrottleLibrary.model.physics
{
    /// <summary>
    /// Drags the contents and, on release, brings them to a whole page of the container's size:
    /// the next one when the drag went a fifth of a page that way, else the nearest. The
    /// background item moves with them in proportion.
    /// </summary>
    public class PagedScrolling : BasicMovementHandler
    {
        private RootObject boundedItem;

        public PagedScrolling(RootObject moving, IContainer bounded) : base(moving, bounded)
        {
            moving.MouseDown += new TLMouseEventHandler(moving_MouseDown);
            moving.MouseUp += new TLMouseEventHandler(moving_MouseUp);
            moving.Moved += new TLMovedEventHandler(moving_Moved);
        }

        public RootObject BoundedItem
        {
            // Setting the item positions it at once by running the Moved handler with null
            // arguments, which the handler never reads.
            set { boundedItem = value; moving_Moved(null, null); }
        }

        /// <summary>
        /// Where the contents stood at MouseDown. Snap compares the release position against these
        /// values to decide the direction.
        /// </summary>
        private int downX, downY;

        private void moving_MouseDown(RootObject sender, TLMouseEventArgs args)
        {
            downX = MovingObject.X;
            downY = MovingObject.Y;
        }

        private static int Snap(int position, int start, int page, int content)
        {
            // No snapping happens when the page size is zero or the content fits within one page.
            if (page <= 0 || content <= page) return position;
            // Later pages sit at negative positions, so negating the position gives a fractional
            // page index.
            double pages = -position / (double)page;
            int target;
            // A move toward later pages of more than a fifth of a page rounds up, a move back of
            // more than a fifth rounds down, and anything else goes to the nearest page. For page
            // 240, start 0 and release at -60, -60 is below -48, so the ceiling of 0.25 gives 1
            // and the target is -240.
            if (position < start - page / 5) target = (int)Math.Ceiling(pages);
            else if (position > start + page / 5) target = (int)Math.Floor(pages);
            else target = (int)Math.Round(pages);
            // last is the final page that starts inside the content: content 720 on page 240 gives
            // 2, and 721 gives 3. The target is clamped to 0 through last.
            int last = (content - 1) / page;
            return -Math.Max(0, Math.Min(last, target)) * page;
        }

        private void moving_MouseUp(RootObject sender, TLMouseEventArgs args)
        {
            GoToMovement go = new GoToMovement(MovingObject);
            go.TargetX = Snap(MovingObject.X, downX, Container.Width, MovingObject.Width);
            go.TargetY = Snap(MovingObject.Y, downY, Container.Height, MovingObject.Height);
            go.Time = 300;
            // UpdateVariables runs after every tick of the snap animation.
            go.AfterMovementTick += delegate { UpdateVariables(); };
            go.Start();
        }

        private void moving_Moved(RootObject sender, TLMovedEventArgs args)
        {
            if (boundedItem == null) return;
            // The bounded item moves only on an axis where the contents exceed the container. It
            // travels by the scroll percentage of its own overflow, so 50 percent of an item 400
            // wide in a 240 container sets X to -80.
            if (MovingObject.Width > Container.Width)
                boundedItem.X = -ScrollPercentX * Math.Max(0, boundedItem.Width - Container.Width) / 100;
            if (MovingObject.Height > Container.Height)
                boundedItem.Y = -ScrollPercentY * Math.Max(0, boundedItem.Height - Container.Height) / 100;
        }

        public override void Dispose()
        {
            // Removes the three handlers the constructor added before the base class disposes.
            MovingObject.MouseDown -= new TLMouseEventHandler(moving_MouseDown);
            MovingObject.MouseUp -= new TLMouseEventHandler(moving_MouseUp);
            MovingObject.Moved -= new TLMovedEventHandler(moving_Moved);
            base.Dispose();
        }
    }
}
