/*
 * Drives the model's containers, layouts, scrolling handlers, movements and shared timer through
 * their public calls and checks the positions and events that result. Boxes and panels come from
 * the shared helper M, and At builds left-button mouse events. Input goes to a parent, which
 * routes it to the child under the point. Layouts are assigned through LayoutHandler and place the
 * children at once. Animated behaviour is stepped with TickUntil or by calling the physics Timer's
 * Tick directly.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ThrottleLibrary.model;
using ThrottleLibrary.model.layout;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.model.physics;
using ThrottleLibrary.model.physics.movements;
using Xunit;
using static Tests.Model.M;

namespace Tests.Model
{
    public class ModelTests
    {
        static TLMouseEventArgs At(int x, int y)
        {
            // Always the left button, at the given point.
            return new TLMouseEventArgs(new Point(x, y), MouseButtons.Left);
        }

        [Fact]
        public void ContainerRoutesInputToTheChildAndQueuesItsClick()
        {
            // The parent's top-left is (10, 20), so the event at (45, 65) becomes (35, 45)
            // relative to the parent.
            ThrottleLibrary.model.inst.Panel parent = Container(10, 20, 200, 200);
            Box child = new Box(30, 40, 50, 50);
            Box other = new Box(100, 100, 50, 50);
            parent.Add(child);
            parent.Add(other);
            parent.DoLoad();
            Point seen = Point.Empty;
            int clicks = 0;
            child.MouseDown += delegate(RootObject s, TLMouseEventArgs a) { seen = a.Point; };
            child.Click += delegate { clicks++; };
            // Throws if it is ever hit, proving the event reaches only the child under the point.
            other.MouseDown += delegate { throw new InvalidOperationException(); };

            parent.Action_MouseDown(At(45, 65));
            // The child receives the point in its parent's coordinates: (35, 45) lies within its
            // own area from (30, 40) to (80, 90).
            Assert.Equal(new Point(35, 45), seen);
            Assert.Equal(States.Pressed, child.Status);
            TLMouseEventArgs up = At(45, 65);
            parent.Action_MouseUp(up);
            Assert.Equal(States.Normal, child.Status);
            // A release over the child only queues it in the event's handlers; Click fires when
            // DoClick runs.
            Assert.Contains(child, up.Handlers);
            Assert.Equal(0, clicks);
            child.DoClick();
            Assert.Equal(1, clicks);

            // A drag past the threshold is no click.
            parent.Action_MouseDown(At(45, 65));
            // Moving 55 down between press and release counts as a drag.
            parent.Action_MouseMove(At(45, 120));
            up = At(45, 120);
            parent.Action_MouseUp(up);
            Assert.Empty(up.Handlers);
        }

        [Fact]
        public void AnchorsAndDocksFollowTheParent()
        {
            ThrottleLibrary.model.inst.Panel parent = Container(0, 0, 100, 100);
            Box docked = new Box(5, 5, 10, 10);
            Box right = new Box(80, 0, 10, 10);
            Box centre = new Box(0, 0, 10, 10);
            parent.Add(docked);
            parent.Add(right);
            parent.Add(centre);
            docked.Dock = Dock.Width;
            right.Anchor = Anchor.Right;
            // Setting the same anchor twice must not make it move twice on a resize.
            right.Anchor = Anchor.Right; // assigned again, it still follows once
            centre.Anchor = Anchor.Center;
            // Grows the parent by 200 across and 100 down.
            parent.Resize(300, 200);
            // Docked to the width, the box spans the full 300 and keeps its y of 5 and height of
            // 10.
            Assert.Equal(new Rectangle(0, 5, 300, 10), docked.Bounds);
            // Anchored right, it keeps its gap to the right edge: 80 + 200.
            Assert.Equal(280, right.X);
            // Centred in 300 by 200: (300 − 10) / 2 = 145 and (200 − 10) / 2 = 95.
            Assert.Equal(new Point(145, 95), centre.Position);
        }

        [Fact]
        public void ColsPlaceItemsWithSpansMarginsAndSeparators()
        {
            UseConfig();
            ThrottleLibrary.model.inst.Panel c = Container(0, 0, 200, 200);
            Box a = new Box(0, 0, 20, 10), b = new Box(0, 0, 20, 10), wide = new Box(0, 0, 45, 12), d = new Box(0, 0, 20, 10);
            wide.ColSpan = 2;
            Separator sep = new Separator("Line", null);
            foreach (RootObject ro in new RootObject[] { a, b, wide, sep, d })
                c.Add(ro);
            // Two columns with gaps of 5 across and 4 down: b starts at 20 + 5 = 25, and the next
            // row at 10 + 4 = 14.
            c.LayoutHandler = new Grid(c, 0, 2, 5, 4);
            Assert.Equal(new Point(0, 0), a.Position);
            Assert.Equal(new Point(25, 0), b.Position);
            Assert.Equal(new Point(0, 14), wide.Position);
            Assert.Equal(1, sep.Direction); // horizontal
            Assert.Equal(0, sep.X);
            // The separator gets a horizontal line under the spanning item, at least the vertical
            // gap below it.
            Assert.True(sep.Y >= wide.Bottom + 4);
            Assert.True(d.Y >= sep.Bottom + 4);
            Assert.Equal(45, sep.Width);
            // Set before its Init, the direction stays.
            sep.Init(new ThrottleLibrary.Util.ListenerPool());
            Assert.Equal(1, sep.Direction);
        }

        [Fact]
        public void GridWithFixedRowsAndRowsFillByColumns()
        {
            ThrottleLibrary.model.inst.Panel c = Container(0, 0, 200, 200);
            Box[] boxes = new Box[5];
            for (int i = 0; i < 5; i++) c.Add(boxes[i] = new Box(0, 0, 20, 10));
            // Two fixed rows, so five items need three columns, filled a row at a time: item 2
            // ends row 0 at x 40, item 4 sits second in row 1 at (20, 10).
            c.LayoutHandler = new Grid(c, 2, 0, 0, 0);
            Assert.Equal(new Point(40, 0), boxes[2].Position);
            Assert.Equal(new Point(20, 10), boxes[4].Position);

            // Rows fills down each column first, with gaps of 3 across and 4 down: item 1 at y 14,
            // item 2 at x 23, item 4 at x 46.
            c.LayoutHandler = new Rows(c, 2, 3, 4);
            Assert.Equal(new Point(0, 14), boxes[1].Position);
            Assert.Equal(new Point(23, 0), boxes[2].Position);
            Assert.Equal(new Point(46, 0), boxes[4].Position);
        }

        [Fact]
        public void PagedLayoutsStartPagesAtBreaksAndWhenFull()
        {
            ThrottleLibrary.model.inst.Panel page = Container(0, 0, 100, 25);
            ThrottleLibrary.model.inst.Panel c = Container(0, 0, 100, 25);
            Box a = new Box(0, 0, 20, 10), b = new Box(0, 0, 20, 10), d = new Box(0, 0, 20, 10), e = new Box(0, 0, 20, 10);
            foreach (RootObject ro in new RootObject[] { a, b, d, new PageBreak(Xml("<pagebreak/>"), null), e })
                c.Add(ro);
            // Pages are the size of page, 25 high, with one column.
            c.LayoutHandler = new Grid(c, 0, 1, 0, 0, page);
            // Two 10-high items are centred in a 25-high page: (25 − 20) / 2 = 2.
            Assert.Equal(2, a.Y);
            Assert.Equal(12, b.Y);
            // The third item does not fit and starts page two alone, centred: 25 + (25 − 10) / 2 =
            // 32.
            Assert.Equal(25 + 7, d.Y);
            // Page three, after the break.
            Assert.True(e.Y >= 50);

            ThrottleLibrary.model.inst.Panel wide = Container(0, 0, 50, 10);
            // One row on pages 50 wide: two 20-wide items centred with (50 − 40) / 2 = 5 to spare
            // on the left.
            c.LayoutHandler = new Rows(c, 1, 0, 0, wide);
            Assert.Equal(5, a.X);
            Assert.Equal(25, b.X);
            Assert.True(d.X >= 50);
        }

        [Fact]
        public void KineticFlickComesBackInsideItsBounds()
        {
            ThrottleLibrary.model.inst.Panel row = Container(0, 0, 200, 50);
            ThrottleLibrary.model.inst.Panel strip = Container(0, 0, 1000, 50);
            row.Add(strip);
            // Lets the 1000-wide strip be dragged within its 200-wide row.
            KineticHandler kinetic = new KineticHandler(strip, row);
            // A quick drag of 60 to the right, then a release while moving, starts a coast.
            strip.Action_MouseDown(At(100, 10));
            strip.Action_MouseMove(At(130, 10));
            strip.Action_MouseMove(At(160, 10));
            strip.Action_MouseUp(At(160, 10));
            int most = 0;
            // The strip overshoots past its bound of 0 before coming back.
            TickUntil(delegate { most = Math.Max(most, strip.X); return most > 20; });
            Assert.True(most > 20, "flicked past the edge: " + most);
            TickUntil(delegate { return strip.X == 0; });
            Assert.Equal(0, strip.X);

            // A drag the other way moves it by as much, within the bounds.
            strip.Action_MouseDown(At(150, 10));
            strip.Action_MouseMove(At(50, 10));
            // While held, the strip follows the pointer by exactly its movement, 150 to 50.
            Assert.Equal(-100, strip.X);
            // Held still before the release, it does not coast.
            Thread.Sleep(150);
            strip.Action_MouseUp(At(50, 10));
            // TickUntil stops without the strip moving, showing no coast started.
            TickUntil(delegate { return strip.X != -100; });
            Assert.Equal(-100, strip.X);
            kinetic.Dispose();
        }

        [Fact]
        public void PagedScrollingSnapsToAPage()
        {
            ThrottleLibrary.model.inst.Panel row = Container(0, 0, 200, 50);
            ThrottleLibrary.model.inst.Panel strip = Container(0, 0, 600, 50);
            Box background = new Box(0, 0, 400, 50);
            row.Add(background);
            row.Add(strip);
            // Pages are the row's width, 200; the strip can move 400 and the background 200.
            PagedScrolling paged = new PagedScrolling(strip, row);
            paged.BoundedItem = background;
            strip.Action_MouseDown(At(150, 10));
            strip.Action_MouseMove(At(90, 10));
            strip.Action_MouseUp(At(90, 10));
            // Dragging 60 to the left, more than a fifth of the 200-wide page, snaps to the next
            // page.
            TickUntil(delegate { return strip.X == -200; });
            Assert.Equal(-200, strip.X);
            // The bound background moves in proportion to its range: −200 × 200 / 400 = −100.
            Assert.Equal(-100, background.X);

            // Less than a fifth of a page goes back.
            strip.Action_MouseDown(At(150, 10));
            // A 30 drag is under a fifth of a page (40), so the strip returns to the page it was
            // on.
            strip.Action_MouseMove(At(120, 10));
            strip.Action_MouseUp(At(120, 10));
            TickUntil(delegate { return strip.X == -200; });
            Assert.Equal(-200, strip.X);
        }

        [Fact]
        public void MovementsReachTheirTargetsAndStop()
        {
            Box box = new Box(0, 0, 10, 10);
            GoToMovement go = new GoToMovement(box);
            go.TargetX = 50;
            go.TargetY = 30;
            go.Time = 100;
            int stops = 0;
            go.Stoped += delegate { stops++; };
            go.Start();
            TickUntil(delegate { return stops > 0; });
            Assert.Equal(new Point(50, 30), box.Position);
            // One more tick after reaching the target must not raise Stoped again.
            ThrottleLibrary.model.physics.Timer.Tick(null, EventArgs.Empty);
            Assert.Equal(1, stops);

            ThrottleLibrary.model.macros.Panel panel = new ThrottleLibrary.model.macros.Panel(Xml("<panel/>"), null);
            FadeMovement fade = new FadeMovement(panel);
            fade.TargetTransparency = 0;
            fade.Time = 100;
            bool faded = false;
            fade.Stoped += delegate { faded = true; };
            fade.Start();
            TickUntil(delegate { return faded; });
            Assert.Equal(0, panel.Transparency);
            // Faded to transparency 0, the panel also becomes invisible.
            Assert.False(panel.Visible);
        }

        [Fact]
        public void TimerCallsEachHandlerOnceAndSurvivesRemovals()
        {
            int a = 0, b = 0;
            EventHandler first = null;
            // Removes itself from within its own tick, so it runs once over two ticks.
            first = delegate { a++; ThrottleLibrary.model.physics.Timer.RemoveTimer(first); };
            EventHandler second = delegate { b++; };
            ThrottleLibrary.model.physics.Timer.AddTimer(first);
            ThrottleLibrary.model.physics.Timer.AddTimer(second);
            // Added twice but still called once per tick, so b counts 2 after two ticks.
            ThrottleLibrary.model.physics.Timer.AddTimer(second);
            ThrottleLibrary.model.physics.Timer.Tick(null, EventArgs.Empty);
            ThrottleLibrary.model.physics.Timer.Tick(null, EventArgs.Empty);
            ThrottleLibrary.model.physics.Timer.RemoveTimer(second);
            Assert.Equal(1, a);
            Assert.Equal(2, b);
        }
    }
}
