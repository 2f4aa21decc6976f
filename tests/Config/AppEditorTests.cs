/*
 * Drives the configuration program's application editor and the AppDB database behind it on a test
 * device. The tests cover the catalog built from Start Menu shortcuts, category ordering, edits
 * made through the editor's rows and dialogs, a new application's path and categories, and an
 * application widget made from a chosen application. The constructor clears AppDB's static
 * instance, so every GetInstance call in a test builds a database from that test's device files.
 * Cat and Names read a category back as its applications' names, joined by commas in display
 * order. Each dialog handler is registered with Ui.WhenModal before the tap that opens the dialog.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ThrottleConfig;
using ThrottleControls.Controls;
using ThrottleLibrary;
using ThrottleLibrary.Componentes.AppDB;
using ThrottleLibrary.Conf;
using Xunit;

namespace Tests.Configuration
{
    public class AppEditorTests : DeviceTest
    {
        public AppEditorTests()
        {
            // The database is one per program: each test starts it anew on its own device.
            typeof(AppDB).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Looks up the category in whichever database GetInstance holds at call time, so after the
        /// instance is cleared it reads the newly built one.
        /// </summary>
        static Category Cat(string name)
        {
            return AppDB.GetInstance().GetCategory(name);
        }

        /// <summary>
        /// Names come in GetOrderedAppList's order, joined with commas and no spaces, e.g.
        /// Bubble,Calculator,Notes,Solitaire. An empty category gives an empty string.
        /// </summary>
        static string Names(Category cat)
        {
            return string.Join(",", cat.GetOrderedAppList().ConvertAll(a => a.GetName()).ToArray());
        }

        /// <summary>
        /// Searches the form's whole control tree, since the second argument is true, and casts the
        /// first match. A name with no match throws IndexOutOfRangeException, and a control of
        /// another type throws InvalidCastException.
        /// </summary>
        static T Control<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Opens the section only when its third child is hidden, treating that child's visibility
        /// as the section being open, so a section that is already open is not toggled shut.
        /// </summary>
        static TLDropDownPanel Section(AppEditor editor, string category)
        {
            TLDropDownPanel section = Ui.Find<TLDropDownPanel>(editor.MainPanel, p => p.Text == category);
            if (!section.Controls[2].Visible) Ui.Open(editor, section);
            return section;
        }

        /// <summary>
        /// An application's row has four controls and a label with its name first. The tests tap
        /// Controls[0] to edit, Controls[2] to move down and Controls[3] to delete, as the
        /// assertions after each tap show.
        /// </summary>
        static TLHorizontalPanel AppRow(AppEditor editor, string category, string app)
        {
            return Ui.Find<TLHorizontalPanel>(Section(editor, category), r => r.Controls.Count == 4 && ((TLLabel)r.Controls[0]).Text == app);
        }

        [Fact]
        public void StartMenuShortcutsAreImportedByFolder()
        {
            AppDB db = AppDB.GetInstance();
            // Four shortcuts give four applications. Each Start Menu folder becomes a category
            // named by its path below the Start Menu, and all holds every application sorted by
            // name.
            Assert.Equal(4, db.apps.Count);
            Assert.Equal("Bubble,Calculator,Notes,Solitaire", Names(Cat("all")));
            Assert.Equal("Calculator,Notes", Names(Cat("Programs")));
            Assert.Equal("Bubble,Solitaire", Names(Cat("Programs/Games")));
            // Building the database from the shortcuts also writes Apps.xml to the device.
            Assert.True(File.Exists(Path.Combine(Root, "Apps.xml")));

            // One added while running is taken in when changes are looked for, and listeners are told.
            int changed = 0;
            db.Changed += delegate { changed++; };
            // The name comes from the shortcut file, not its target: this one runs bubble.exe, yet
            // it is listed as Chess.
            File.WriteAllText(Path.Combine(Root, "Windows/Start Menu/Programs/Games/Chess.lnk"), "22#\\Windows\\bubble.exe");
            db.UpdateChanges();
            Assert.Equal("Bubble,Chess,Solitaire", Names(Cat("Programs/Games")));
            // One UpdateChanges call takes in the new shortcut and raises Changed exactly once.
            Assert.Equal(1, changed);

            // An imported application whose shortcut is gone leaves the catalog.
            File.Delete(Path.Combine(Root, "Windows/Start Menu/Programs/Games/Bubble.lnk"));
            // Here UpdateCatalog is the call that drops Bubble once its shortcut is deleted.
            db.UpdateCatalog();
            Assert.Equal("Chess,Solitaire", Names(Cat("Programs/Games")));
        }

        [Fact]
        public void OrderIsKeptAndTheLastButOneMovesDown()
        {
            Category all = Cat("all");
            // Without an order of its own, a category sorts by name, and a moved application that
            // is not in the order goes to its end: the order is first set to what is shown.
            all.MoveAppUp(all.GetOrderedAppList()[2]);
            // Notes was at index 2 of Bubble,Calculator,Notes,Solitaire. Moving it up puts it
            // first rather than one place higher, which would give
            // Bubble,Notes,Calculator,Solitaire.
            Assert.Equal("Notes,Bubble,Calculator,Solitaire", Names(all));
            all.SetOrderList(string.Join(",", all.GetOrderedAppList().ConvertAll(a => a.Id).ToArray()));
            // With the order now set from the ids, index 2 is Calculator, the last but one; it
            // swaps with Solitaire below it.
            all.MoveAppDown(all.GetOrderedAppList()[2]);
            Assert.Equal("Notes,Bubble,Solitaire,Calculator", Names(all));
            // The last application cannot move down and the first cannot move up, so neither call
            // changes the order.
            all.MoveAppDown(all.GetOrderedAppList()[3]);
            all.MoveAppUp(all.GetOrderedAppList()[0]);
            Assert.Equal("Notes,Bubble,Solitaire,Calculator", Names(all));
            AppDB.GetInstance().save();
            // The instance is not cleared here, so this checks that save leaves the in-memory
            // order unchanged.
            Assert.Equal("Notes,Bubble,Solitaire,Calculator", Names(Cat("all")));
        }

        [Fact]
        public void EditorChangesAreSavedByTheProgram()
        {
            using (ThrottleConfigNew d = Ui.Show(new ThrottleConfigNew()))
            {
                Ui.Open(d, Ui.Find<TLDropDownPanel>(d.MainPanel, p => p.Text == "General settings"));
                Ui.Tap(d, Ui.Find<TLAdvancedInput>(d.MainPanel, a => a.Value == "Edit installed applications"));
                AppEditor editor = null;
                // The tap does not hand back the editor it opens, so the editor is found among the
                // open forms; it stays null if none is open.
                foreach (Form f in Application.OpenForms)
                    if (f is AppEditor) editor = (AppEditor)f;
                // Processes pending messages so the newly shown editor has handled them before its
                // rows are looked up.
                Application.DoEvents();

                // Down: Calculator goes below Notes.
                Ui.Tap(editor, AppRow(editor, "Programs", "Calculator").Controls[2]);
                Assert.Equal("Notes,Calculator", Names(Cat("Programs")));

                // Edit: Notes becomes Memo, once.
                Ui.WhenModal<Editar_Nueva>(delegate(Editar_Nueva e)
                {
                    Assert.Equal("Notes", Control<TextBox>(e, "nombre").Text);
                    Control<TextBox>(e, "nombre").Text = "Memo";
                    e.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(editor, AppRow(editor, "Programs", "Notes").Controls[0]);
                // The renamed entry keeps the place the move gave it; sorted by name, the list
                // would read Calculator,Memo.
                Assert.Equal("Memo,Calculator", Names(Cat("Programs")));

                // Delete: Solitaire.
                Ui.Answer(DialogResult.Yes);
                Ui.Tap(editor, AppRow(editor, "Programs/Games", "Solitaire").Controls[3]);
                Assert.Equal("Bubble", Names(Cat("Programs/Games")));

                // Add: Chess, in the section it was added from.
                Ui.WhenModal<Editar_Nueva>(delegate(Editar_Nueva e)
                {
                    Control<TextBox>(e, "nombre").Text = "Chess";
                    Control<TextBox>(e, "exec").Text = Path.Combine(Root, "Windows/chess.exe");
                    e.Menu.MenuItems[0].PerformClick();
                });
                // Chess gets its category from the section whose Add application button is tapped.
                Ui.Tap(editor, Ui.Find<TLAdvancedInput>(Section(editor, "Programs/Games"), a => a.Value == "Add application"));
                Assert.Equal("Bubble,Chess", Names(Cat("Programs/Games")));
                editor.Close();

                // Closing the editor does not write the file; the program's first menu item,
                // answered with OK, does, and the file is read only after that.
                Ui.Answer(DialogResult.OK);
                d.Menu.MenuItems[0].PerformClick();
            }
            XmlDocument apps = new XmlDocument();
            apps.Load(Path.Combine(Root, "Apps.xml"));
            Assert.Null(apps.SelectSingleNode("//app[@name='Notes']"));
            Assert.Null(apps.SelectSingleNode("//app[@name='Solitaire']"));
            Assert.Equal("Programs/Games", ((XmlElement)apps.SelectSingleNode("//app[@name='Chess']")).GetAttribute("category"));

            // Started again, the database shows the saved names and order.
            typeof(AppDB).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Equal("Memo,Calculator", Names(Cat("Programs")));
            Assert.Contains("Chess", Names(Cat("Programs/Games")));
        }

        [Fact]
        public void NewApplicationTakesAPathFromTheFileDialogAndANewCategory()
        {
            // An empty notepad.exe is enough for the file dialog to list it.
            File.WriteAllText(Path.Combine(Root, "Windows/notepad.exe"), "");
            // A folder that holds only a folder: its category has no entry of its own.
            Directory.CreateDirectory(Path.Combine(Root, "Windows/Start Menu/Extras/Tools"));
            File.WriteAllText(Path.Combine(Root, "Windows/Start Menu/Extras/Tools/Chess.lnk"), "21#\\Windows\\chess.exe");
            using (AppEditor editor = Ui.Show(new AppEditor()))
            {
                Ui.WhenModal<Editar_Nueva>(delegate(Editar_Nueva e)
                {
                    // SelectApp opens a file dialog inside the editor dialog, so this handler is
                    // registered within the outer one.
                    Ui.WhenModal<ThrottleConfig.OpenFileDialog>(delegate(ThrottleConfig.OpenFileDialog ofd)
                    {
                        ListView list = Control<ListView>(ofd, "fileListView");
                        foreach (string part in new string[] { "Windows", "notepad.exe" })
                        {
                            foreach (ListViewItem it in list.Items)
                                it.Selected = it.Text == part;
                            // OnItemActivate is protected, so it is called by reflection. It opens
                            // the selected folder, or picks the selected file, as if the item had
                            // been activated.
                            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                        }
                    });
                    Control<Button>(e, "SelectApp").PerformClick();
                    Assert.EndsWith("notepad.exe", Control<TextBox>(e, "exec").Text);

                    // This handler serves the name prompt that the context menu's second item
                    // opens: it types Tools and presses the form's OK button.
                    Ui.WhenModal(delegate(Form input)
                    {
                        foreach (Control c in input.Controls)
                            if (c is TextBox) c.Text = "Tools";
                        foreach (Control c in input.Controls)
                            if (c is Button && ((Button)c).DialogResult == DialogResult.OK) ((Button)c).PerformClick();
                    });
                    TreeView tree = Control<TreeView>(e, "Categories");
                    // With no node selected, the new category is added as the last root node,
                    // which is the node the test then takes.
                    tree.SelectedNode = null;
                    tree.ContextMenu.MenuItems[1].PerformClick();
                    TreeNode tools = tree.Nodes[tree.Nodes.Count - 1];
                    Assert.Equal("Tools", tools.Text);
                    tools.Checked = true;
                    // A category within one already ticked, and a root with no entry of its own.
                    foreach (TreeNode root in tree.Nodes)
                        if (root.Text == "Programs")
                        {
                            // The Programs/Games child is ticked before its Programs root.
                            root.Nodes[0].Checked = true;
                            root.Checked = true;
                        }
                        else if (root.Text == "Extras")
                            root.Checked = true;
                    Control<TextBox>(e, "nombre").Text = "Notepad";
                    e.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(editor, Ui.Find<TLAdvancedInput>(Section(editor, "all"), a => a.Value == "Add application"));
                Assert.Equal("Notepad", Names(Cat("Tools")));
                Assert.Contains("Notepad", Names(Cat("Programs")));
                // Extras gets Notepad even though it has no entry of its own before this, and the
                // new Tools category appears as a section in the editor.
                Assert.Equal("Notepad", Names(Cat("Extras")));
                Assert.NotNull(Ui.Find<TLDropDownPanel>(editor.MainPanel, p => p.Text == "Tools"));
            }
        }

        [Fact]
        public void ApplicationWidgetIsCreatedFromTheChosenApplication()
        {
            using (WidgetManager wm = Ui.Show(new WidgetManager("", Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Example"))))
            {
                Ui.Tap(wm, Ui.Find<TLCheckBox>(wm.MainPanel, c => c.Text == "Notes").Controls[1]);
                Ui.WhenModal<AppChooser>(delegate(AppChooser chooser)
                {
                    TLControl box = Ui.Find<TLCheckBox>(chooser.MainPanel, c => c.Text == "Calculator").Controls[1];
                    // The chooser fits the screen, tick boxes included.
                    Assert.InRange(chooser.PointToScreen(Ui.Center(chooser, box)).X, 0, Screen.PrimaryScreen.Bounds.Width - 1);
                    Ui.Tap(chooser, box);
                    chooser.Menu.MenuItems[0].PerformClick();
                });
                Ui.Tap(wm, Ui.Find<TLAdvancedInput>(wm.MainPanel, a => a.Value == "Add Application"));
                // The widget folder is named ShortCut_ followed by the application's name, under
                // WidgetsPath with its backslashes turned into slashes.
                string dir = Path.Combine(WidgetManager.WidgetsPath.Replace('\\', '/'), "ShortCut_Calculator");
                XmlDocument widget = new XmlDocument();
                widget.Load(Path.Combine(dir, "widget.xml"));
                XmlElement icon = (XmlElement)widget.SelectSingleNode("/panel/icon");
                // The icon runs the application's shortcut file, not the program the shortcut
                // points at.
                Assert.EndsWith("Calculator.lnk", icon.GetAttribute("exec"));
                Assert.Equal("#@ShortCut_Calculator.Title#", icon.GetAttribute("name"));
                Assert.NotNull(Ui.Find<TLCheckBox>(wm.MainPanel, c => c.Text == "ShortCut_Calculator"));
                // The tick made before the list reloaded stays.
                Assert.Equal("True", Ui.Find<TLCheckBox>(wm.MainPanel, c => c.Text == "Notes").Value);
                Directory.Delete(dir, true);
            }
        }
    }
}
