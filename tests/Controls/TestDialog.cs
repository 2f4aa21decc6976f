using System;
using System.Drawing;
using System.Windows.Forms;
using ThrottleControls;
using ThrottleControls.Controls;

namespace Tests.Controls
{
    /// <summary>
    /// A shown TLDialog whose pointer input is fed through its own mouse handlers, as the window
    /// system does.
    /// </summary>
    public class TestDialog : TLDialog
    {
        public TestDialog()
        {
            Show();
            Application.DoEvents();
        }

        public void Down(Point p) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        public void MoveTo(Point p) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0)); }
        public void Up(Point p) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        public void Tap(Point p) { Down(p); Up(p); }

        /// <summary>
        /// The centre of the last control of a chain that starts at a child of MainPanel, in
        /// dialog coordinates.
        /// </summary>
        public Point Center(params TLControl[] chain)
        {
            Point p = MainPanel.Position;
            foreach (TLControl c in chain)
                p.Offset(c.X, c.Y);
            TLControl last = chain[chain.Length - 1];
            p.Offset(last.Width / 2, last.Height / 2);
            return p;
        }

        /// <summary>
        /// Answers the next modal dialog that opens: sets its text when given one and chooses the
        /// menu item at the given index (0 OK, 1 Cancel).
        /// </summary>
        public static void Answer(string text, int menuItem)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal)
                    {
                        timer.Stop();
                        timer.Dispose();
                        if (text != null)
                            ((ThrottleControls.Dialog.TextInputDialog)f).Value = text;
                        f.Menu.MenuItems[menuItem].PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }
    }
}
