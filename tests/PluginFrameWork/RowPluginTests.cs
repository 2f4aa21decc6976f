/*
 * Checks that a RowPlugin paints the part of its parent's background lying behind it and raises
 * hide and show events in order. A stub parent supplies a 100 by 100 bitmap and a Top of 40, and
 * the row subclass samples the painted corner pixel.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ThrottleLauncher.PluginFrameWork;
using Xunit;

namespace Tests.PluginFrameWork
{
    public class RowPluginTests
    {
        class Parent : PluginParent
        {
            public Bitmap Back = new Bitmap(100, 100);
            public event RowPlugin.BackChangedEvent BackgroundChanged;
            public Image GetBackground() { return Back; }
            /// <summary>
            /// This offset is added to the row's own y when it picks its slice of the background.
            /// </summary>
            public int Top { get { return 40; } }
        }

        class Row : RowPlugin
        {
            /// <summary>
            /// Paints the background into a bitmap of the row's size and returns its top-left
            /// pixel.
            /// </summary>
            public Color Behind()
            {
                using (Bitmap b = new Bitmap(Width, Height))
                {
                    using (Graphics g = Graphics.FromImage(b))
                        PaintBackground(g);
                    return b.GetPixel(0, 0);
                }
            }
        }

        [Fact]
        public void RowPluginFollowsItsHost()
        {
            Parent parent = new Parent();
            using (Graphics g = Graphics.FromImage(parent.Back))
                g.FillRectangle(Brushes.Red, 10, 40, 20, 20);
            using (Form host = new Form())
            using (Row row = new Row())
            {
                row.SetBounds(10, 0, 20, 10);
                row.SetParent(parent);
                host.Controls.Add(row);
                host.Show();
                // The part of the parent's background behind the row: x from Left, y from the
                // parent's Top.
                Assert.Equal(Color.Red.ToArgb(), row.Behind().ToArgb());
                row.Left = 50;
                // At Left 50 the corner maps to (50, 40), outside the red square, where the
                // untouched bitmap is transparent black, ARGB 0.
                Assert.Equal(0, row.Behind().ToArgb());

                List<string> seen = new List<string>();
                row.HideEvent += delegate { seen.Add("hide"); };
                row.ShowEvent += delegate { seen.Add("show"); };
                row.Hide();
                row.Show();
                Assert.Equal(new[] { "hide", "show" }, seen);
            }
        }
    }
}
