using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ThrottleControls;
using ThrottleControls.Controls;

namespace Tests
{
    /// <summary>
    /// Drives a shown TLDialog through its own mouse handlers, as the window system does.
    /// </summary>
    public static class Ui
    {
        public static T Show<T>(T form) where T : Form
        {
            form.Show();
            Application.DoEvents();
            return form;
        }

        static void Mouse(Control f, string handler, Point p, int clicks, MouseButtons button = MouseButtons.Left)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(f, new object[] { new MouseEventArgs(button, clicks, p.X, p.Y, 0) });
        }

        public static void Down(Control f, Point p) { Mouse(f, "OnMouseDown", p, 1); }
        public static void MoveTo(Control f, Point p, MouseButtons button = MouseButtons.Left) { Mouse(f, "OnMouseMove", p, 0, button); }
        public static void Up(Control f, Point p) { Mouse(f, "OnMouseUp", p, 1); }
        public static void Tap(Control f, Point p) { Down(f, p); Up(f, p); }

        /// <summary>
        /// Taps the middle of a control anywhere in the dialog.
        /// </summary>
        public static void Tap(TLDialog d, TLControl c) { Tap(d, Center(d, c)); }

        /// <summary>
        /// The centre of a control in dialog coordinates.
        /// </summary>
        public static Point Center(TLDialog d, TLControl target)
        {
            List<TLControl> chain = new List<TLControl>();
            if (!Path(d.MainPanel, target, chain))
                throw new ArgumentException("not in the dialog");
            Point p = Point.Empty;
            foreach (TLControl c in chain)
                p.Offset(c.X, c.Y);
            p.Offset(target.Width / 2, target.Height / 2);
            return p;
        }

        static bool Path(TLControl from, TLControl target, List<TLControl> chain)
        {
            chain.Add(from);
            if (from == target) return true;
            if (from is TLContainer)
                foreach (TLControl c in ((TLContainer)from).Controls)
                    if (Path(c, target, chain)) return true;
            chain.RemoveAt(chain.Count - 1);
            return false;
        }

        /// <summary>
        /// The first control of a type that fits, anywhere under a container.
        /// </summary>
        public static T Find<T>(TLContainer root, Predicate<T> fits) where T : TLControl
        {
            foreach (TLControl c in root.Controls)
            {
                if (c is T && fits((T)c)) return (T)c;
                if (c is TLContainer)
                {
                    T found = Find<T>((TLContainer)c, fits);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens a drop-down panel by tapping its header.
        /// </summary>
        public static void Open(TLDialog d, TLDropDownPanel panel)
        {
            Tap(d, Center(d, panel.Controls[0]));
        }

        /// <summary>
        /// Runs an answer on the next modal form of a type that opens, from the message loop it
        /// runs; the newest one when several are open.
        /// </summary>
        public static void WhenModal<T>(Action<T> answer) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    Form f = Application.OpenForms[i];
                    if (f is T && f.Modal && f.Visible)
                    {
                        timer.Stop();
                        timer.Dispose();
                        answer((T)f);
                        return;
                    }
                }
            };
            timer.Start();
        }

        public static void WhenModal(Action<Form> answer)
        {
            WhenModal<Form>(answer);
        }

        /// <summary>
        /// Answers the next text input dialog: sets its text when given one and chooses the menu
        /// item at the given index (0 OK, 1 Cancel).
        /// </summary>
        public static void Answer(string text, int menuItem)
        {
            WhenModal(delegate(Form f)
            {
                if (text != null)
                    ((ThrottleControls.Dialog.TextInputDialog)f).Value = text;
                f.Menu.MenuItems[menuItem].PerformClick();
            });
        }

        /// <summary>
        /// Answers the next message box with the given result.
        /// </summary>
        public static void Answer(DialogResult result)
        {
            WhenModal(delegate(Form f) { f.DialogResult = result; });
        }
    }

    /// <summary>
    /// An empty, shown TLDialog.
    /// </summary>
    public class TestDialog : TLDialog
    {
        public TestDialog()
        {
            Ui.Show(this);
        }
    }
}
