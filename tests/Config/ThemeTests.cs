/*
 * Drives the configuration tool's theme chooser, its theme options dialog and the widget manager
 * through the Ui helpers, then checks both what their controls show and what is written under the
 * setups folder beneath Root. A modal dialog is handled by registering a delegate with
 * Ui.WhenModal before the tap or click that opens it. Ui.Answer likewise queues the reply to the
 * next prompt or confirmation before the tap that raises it. Across these dialogs menu item 0
 * accepts and item 1 discards, so which one a test clicks decides whether anything is saved. A
 * theme is reached through its row, whose button strip gives the choose, options and delete
 * actions.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ThrottleConfig;
using ThrottleControls.Controls;
using ThrottleControls.Dialog;
using ThrottleLibrary.Conf;
using Xunit;

namespace Tests.Configuration
{
    public class ThemeTests : DeviceTest
    {
        /// <summary>
        /// Folder holding one subfolder per theme. Paths built from it use forward slashes, which
        /// is why the chooser's results are compared only after their backslashes are replaced.
        /// </summary>
        string Themes { get { return Path.Combine(Root, "Program Files/ThrottleLauncher/setups"); } }

        static TLVerticalPanel Row(ThemeManager tm, string theme)
        {
            // A row's Name ends in the theme folder path, which may use either separator, so both
            // endings are tried. A deleted theme gives null, as the deletion tests expect.
            return Ui.Find<TLVerticalPanel>(tm.MainPanel, r => r.Name.EndsWith("/" + theme) || r.Name.EndsWith("\\" + theme));
        }

        static TLHorizontalPanel Buttons(TLVerticalPanel row)
        {
            // The row's first child is its button strip. In these tests control 0 is the tick box
            // that chooses the theme, control 1 opens the theme's options and control 2 deletes it
            // after a Yes.
            return (TLHorizontalPanel)row.Controls[0];
        }

        static void OpenThemes(ThemeManager tm)
        {
            // Theme rows sit inside the ThrottleLauncher drop-down and can be tapped only after it
            // has been opened.
            Ui.Open(tm, Ui.Find<TLDropDownPanel>(tm.MainPanel, p => p.Text == "ThrottleLauncher"));
        }

        static string Var(string vars, string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(vars);
            // The name goes straight into the XPath predicate. For a missing var the cast yields
            // null, so GetAttribute fails instead of returning an empty value.
            return ((XmlElement)doc.SelectSingleNode("/vars/var[@name='" + name + "']")).GetAttribute("value");
        }

        [Fact]
        public void ChoosingTheTodayThemeAppliesItsHeightAndBottomBar()
        {
            using (ThrottleConfigNew d = Ui.Show(new ThrottleConfigNew()))
            {
                TLDropDownPanel today = Ui.Find<TLDropDownPanel>(d.MainPanel, p => p.Text == "Today screen plugin");
                Ui.Open(d, today);
                // The today panel holds the reload button and the theme field. The field is the
                // advanced input whose value is not the reload text, and tapping it opens the
                // chooser.
                TLAdvancedInput field = Ui.Find<TLAdvancedInput>(today, a => a.Value != "Reload today plugin");
                // This handler runs during the later tap on the field, since that tap is what
                // opens the chooser.
                Ui.WhenModal<ThemeManager>(delegate(ThemeManager tm)
                {
                    OpenThemes(tm);
                    Assert.NotNull(Row(tm, "Simple"));
                    TLVerticalPanel row = Row(tm, "Example");
                    Assert.IsType<TLButton>(row.Controls[1]);
                    // Ticking Example chooses it, and item 0 confirms the choice.
                    Ui.Tap(tm, ((TLCheckBox)Buttons(row).Controls[0]).Controls[1]);
                    tm.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(d, field);
                Assert.Equal("Example", field.Value);
                // The field's Name holds the full theme folder path and its Value holds just the
                // folder name.
                Assert.Equal(Path.Combine(Themes, "Example"), field.Name.Replace('\\', '/'));
                // Choosing the theme also fills the dialog with its settings: the number field
                // takes 200 and Hide bottom bar becomes ticked.
                Assert.Equal("200", Ui.Find<TLNumber>(d.MainPanel, n => true).Value);
                Assert.Equal("True", Ui.Find<TLCheckBox>(d.MainPanel, c => c.Text == "Hide bottom bar").Value);

                // The chosen theme deleted in the chooser: no theme is chosen.
                Ui.WhenModal<ThemeManager>(delegate(ThemeManager tm)
                {
                    OpenThemes(tm);
                    // The Yes is queued for the delete confirmation that the next tap raises.
                    Ui.Answer(DialogResult.Yes);
                    Ui.Tap(tm, Buttons(Row(tm, "Example")).Controls[2]);
                    tm.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(d, field);
                // With the chosen folder gone, the field is left empty rather than naming a
                // missing theme.
                Assert.Equal("", field.Value);
            }
        }

        [Fact]
        public void ThemeOptionsAreWrittenToVarsAndShownAgain()
        {
            // The options dialog stores its values in this vars.xml, which is read back after the
            // dialogs close.
            string vars = Path.Combine(Themes, "Example/vars.xml");
            using (ThrottleConfigNew d = Ui.Show(new ThrottleConfigNew()))
            {
                TLDropDownPanel today = Ui.Find<TLDropDownPanel>(d.MainPanel, p => p.Text == "Today screen plugin");
                Ui.Open(d, today);
                Ui.WhenModal<ThemeManager>(delegate(ThemeManager tm)
                {
                    OpenThemes(tm);
                    // Registered before the options button is tapped, so it runs during that tap.
                    Ui.WhenModal<SetupConfig>(delegate(SetupConfig sc)
                    {
                        Assert.Equal("Home", Ui.Find<TLTextBox>(sc.MainPanel, t => true).Value);
                        // "Start" with button 0 is queued first; the tap on the text box then
                        // takes it.
                        Ui.Answer("Start", 0);
                        Ui.Tap(sc, Ui.Find<TLTextBox>(sc.MainPanel, t => true));
                        TLCheckBox clock = Ui.Find<TLCheckBox>(sc.MainPanel, c => c.Text == "Show clock");
                        Assert.Equal("True", clock.Value);
                        Ui.Tap(sc, clock.Controls[1]);
                        // 9 is above the Columns range, so the stored and shown value becomes the
                        // upper bound, 6.
                        Ui.Answer("9", 0);
                        Ui.Tap(sc, Ui.Find<TLNumber>(sc.MainPanel, n => true));
                        // Accepting the options dialog writes vars.xml itself. The chooser is then
                        // dismissed with item 1, which does not undo that write.
                        sc.Menu.MenuItems[0].PerformClick();
                    });
                    Ui.Tap(tm, Buttons(Row(tm, "Example")).Controls[1]);
                    tm.Menu.MenuItems[1].PerformClick();
                });
                Ui.Tap(d, Ui.Find<TLAdvancedInput>(today, a => a.Value != "Reload today plugin"));
            }
            Assert.Equal("Start", Var(vars, "Title"));
            Assert.Equal("False", Var(vars, "ShowClock"));
            // The integer keeps to its range, integer(2,6).
            Assert.Equal("6", Var(vars, "Columns"));

            // Opened directly on the theme folder and its config.xml, the dialog shows the saved
            // values and the theme's Look heading.
            using (SetupConfig sc = Ui.Show(new SetupConfig(Path.Combine(Themes, "Example"), "config.xml")))
            {
                Assert.Equal("Start", Ui.Find<TLTextBox>(sc.MainPanel, t => true).Value);
                Assert.Equal("False", Ui.Find<TLCheckBox>(sc.MainPanel, c => c.Text == "Show clock").Value);
                Assert.Equal("6", Ui.Find<TLNumber>(sc.MainPanel, n => true).Value);
                Assert.NotNull(Ui.Find<TLLabel>(sc.MainPanel, l => l.Text == "Look"));
                Ui.Tap(sc, Ui.Find<TLCheckBox>(sc.MainPanel, c => c.Text == "Show clock").Controls[1]);
                // Item 1 discards the toggle, so the file still holds False.
                sc.Menu.MenuItems[1].PerformClick();
            }
            Assert.Equal("False", Var(vars, "ShowClock"));
        }

        [Fact]
        public void WidgetsAreTickedOrderedAndStored()
        {
            string theme = Path.Combine(Themes, "Example");
            using (SetupConfig sc = Ui.Show(new SetupConfig(theme, "config.xml")))
            {
                // The dialog's one advanced input lists the ticked widgets, comma-separated and in
                // order. Tapping it opens the widget manager.
                TLAdvancedInput widgets = Ui.Find<TLAdvancedInput>(sc.MainPanel, a => true);
                Assert.Equal("Clock", widgets.Value);
                Ui.WhenModal<WidgetManager>(delegate(WidgetManager wm)
                {
                    TLCheckBox notes = Ui.Find<TLCheckBox>(wm.MainPanel, c => c.Text == "Notes");
                    Assert.Equal("True", Ui.Find<TLCheckBox>(wm.MainPanel, c => c.Text == "Clock").Value);
                    // Ticking Notes opens the ordering dialog with the ticked widgets in their
                    // present order.
                    Ui.Tap(wm, notes.Controls[1]);
                    Ui.WhenModal<OrderListDialog>(delegate(OrderListDialog order)
                    {
                        // Clicking control 1 of the second row moves Notes above Clock, and item 0
                        // then accepts that order.
                        Assert.Equal("Clock,Notes", order.Value);
                        ((TLHorizontalPanel)order.MainPanel.Controls[1]).Controls[1].Click(System.Drawing.Point.Empty);
                        order.Menu.MenuItems[0].PerformClick();
                    });
                    wm.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(sc, widgets);
                // Accepting both dialogs puts the new order in the field, and accepting
                // SetupConfig stores it as the Widgets var.
                Assert.Equal("Notes,Clock", widgets.Value);
                sc.Menu.MenuItems[0].PerformClick();
            }
            Assert.Equal("Notes,Clock", Var(Path.Combine(theme, "vars.xml"), "Widgets"));
        }

        [Fact]
        public void DeletingAThemeKeepsTheSelectionOnOneThatExists()
        {
            // As the program keeps it: the path the chooser gave before.
            string example = new DirectoryInfo(Themes).FullName + "\\Example";
            // The chooser starts with that path as its value. Deleting a different theme must
            // leave the value unchanged, in the same backslash form.
            using (ThemeManager tm = Ui.Show(new ThemeManager(example)))
            {
                OpenThemes(tm);
                Ui.Answer(DialogResult.Yes);
                // The queued Yes confirms, and control 2 removes both Simple's folder and its row.
                Ui.Tap(tm, Buttons(Row(tm, "Simple")).Controls[2]);
                Assert.False(Directory.Exists(Path.Combine(Themes, "Simple")));
                Assert.Null(Row(tm, "Simple"));
                tm.Menu.MenuItems[0].PerformClick();
                Assert.Equal(example, tm.Value);
            }
        }

        [Fact]
        public void ContactWidgetIsAddedAndDeleted()
        {
            // A name with markup characters in it.
            string pim = Path.Combine(Root, "Windows/pim.xml");
            // The contact's last name in pim.xml is rewritten with an escaped ampersand and
            // quotes, so the name read back contains raw markup characters.
            File.WriteAllText(pim, File.ReadAllText(pim).Replace("lastname=\"Vale\" categories=\"ThrottlePhotoDial,Family\" mobile", "lastname=\"Vale &amp; &quot;Sons&quot;\" categories=\"ThrottlePhotoDial,Family\" mobile"));
            // The widget folder name joins Contact, the contact's name and the number with
            // hyphens, keeping those characters unescaped.
            const string widget = "Contact-Ana Vale & \"Sons\"-+34 600 000 101";
            using (WidgetManager wm = Ui.Show(new WidgetManager("", Path.Combine(Themes, "Example"))))
            {
                // The outer handler takes the contact list. The inner handler is registered before
                // that list is confirmed and takes the number list that confirming opens.
                Ui.WhenModal(delegate(Form contacts)
                {
                    Ui.WhenModal(delegate(Form numbers)
                    {
                        ListBox phones = (ListBox)numbers.Controls[0];
                        // The contact has two numbers, and the first one is taken.
                        Assert.Equal(2, phones.Items.Count);
                        phones.SelectedIndex = 0;
                        numbers.Menu.MenuItems[0].PerformClick();
                    });
                    ListBox list = (ListBox)contacts.Controls[0];
                    list.SelectedIndex = list.Items.IndexOf("Ana Vale & \"Sons\"");
                    contacts.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(wm, Ui.Find<TLAdvancedInput>(wm.MainPanel, a => a.Value == "Add Contact"));
                // WidgetsPath is normalised to forward slashes before the folder path is built.
                string dir = Path.Combine(WidgetManager.WidgetsPath.Replace('\\', '/'), widget);
                Assert.Contains("path=\":Contact:101:", File.ReadAllText(Path.Combine(dir, "widget.xml")));

                TLVerticalPanel row = Ui.Find<TLVerticalPanel>(wm.MainPanel, r => r.Name == widget);
                Ui.Answer(DialogResult.Yes);
                // Control 2 of the widget row's strip deletes it once the queued Yes confirms, and
                // both its folder and its row go.
                Ui.Tap(wm, ((TLHorizontalPanel)row.Controls[0]).Controls[2]);
                Assert.False(Directory.Exists(dir));
                Assert.Null(Ui.Find<TLVerticalPanel>(wm.MainPanel, r => r.Name == widget));
            }
        }
    }
}
