/*
 * Checks how OrderListDialog reorders and ticks its rows, and how TestDialog scrolls under a drag
 * and coasts after a flick. Each order row is a horizontal panel holding the tick at control 0,
 * move-up at 1 and move-down at 2. Value lists the ticked rows in row order, comma-separated.
 */
using System.Drawing;
using System.Windows.Forms;
using ThrottleControls.Controls;
using ThrottleControls.Dialog;
using Xunit;

namespace Tests.Controls
{
    public class DialogTests
    {
        [Fact]
        public void OrderListDialogGivesTickedItemsInTheirOrder()
        {
            using (OrderListDialog d = new OrderListDialog())
            {
                d.Show();
                Application.DoEvents();
                d.Add("A", true);
                d.Add("B", true);
                d.Add("C", false);
                // C is unticked, so Value leaves it out.
                Assert.Equal("A,B", d.Value);

                TLHorizontalPanel b = (TLHorizontalPanel)d.MainPanel.Controls[1];
                // Moving row B up swaps it with A.
                b.Controls[1].Click(Point.Empty);
                Assert.Equal("B,A", d.Value);
                // The first row cannot move further up, nor the last one down.
                b.Controls[1].Click(Point.Empty);
                Assert.Same(b, d.MainPanel.Controls[0]);
                TLHorizontalPanel c = (TLHorizontalPanel)d.MainPanel.Controls[2];
                c.Controls[2].Click(Point.Empty);
                Assert.Same(c, d.MainPanel.Controls[2]);
                b.Controls[2].Click(Point.Empty);
                Assert.Equal("A,B", d.Value);
                // The rows are moved on screen as well as reordered in the collection.
                Assert.True(d.MainPanel.Controls[1].Y > d.MainPanel.Controls[0].Y);

                // Clicking the tick panel itself at its origin leaves C unticked. Setting its
                // Value adds C at the end.
                c.Controls[0].Click(Point.Empty);
                Assert.Equal("A,B", d.Value);
                c.Controls[0].Value = "True";
                Assert.Equal("A,B,C", d.Value);

                d.Menu.MenuItems[1].PerformClick();
                // Item 1 cancels the dialog.
                Assert.Equal(DialogResult.Cancel, d.DialogResult);
            }
        }

        [Fact]
        public void DraggingScrollsTheDialogWithinItsBoundsAndFlickCoasts()
        {
            using (TestDialog d = new TestDialog())
            {
                for (int i = 0; i < 30; i++)
                {
                    TLLabel l = new TLLabel();
                    l.Text = "Row " + i;
                    d.MainPanel.Add(l);
                }
                // Thirty rows make the panel taller than the client area, so it can scroll.
                Assert.True(d.MainPanel.Height > d.ClientSize.Height);
                int x = d.ClientSize.Width / 3;
                Ui.Down(d, new Point(x, 200));
                // The finger moves 60 pixels up.
                Ui.MoveTo(d, new Point(x, 140));
                // The panel follows one and a half times the finger.
                Assert.Equal(-90, d.MainPanel.Y);
                Ui.MoveTo(d, new Point(x, 400));
                // Dragging back below the start point clamps the panel at 0, its top.
                Assert.Equal(0, d.MainPanel.Y);
                Ui.MoveTo(d, new Point(x, -5000));
                // Dragging far up clamps the panel so that its bottom meets the bottom of the
                // client area.
                Assert.Equal(d.ClientSize.Height - d.MainPanel.Height, d.MainPanel.Y);
                Ui.Up(d, new Point(x, -5000));

                // A quick downward flick of 160 pixels, made in two moves.
                Ui.Down(d, new Point(x, 100));
                Ui.MoveTo(d, new Point(x, 200));
                Ui.MoveTo(d, new Point(x, 260));
                int released = d.MainPanel.Y;
                Ui.Up(d, new Point(x, 260));
                // Sleeping and pumping events lets the coasting run after release. The panel moves
                // further down but never past the top.
                System.Threading.Thread.Sleep(100);
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(20);
                    Application.DoEvents();
                }
                Assert.True(d.MainPanel.Y > released, d.MainPanel.Y + " after " + released);
                Assert.True(d.MainPanel.Y <= 0);
            }
        }
    }
}
