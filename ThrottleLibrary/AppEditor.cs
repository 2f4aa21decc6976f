using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ThrottleControls;
using ThrottleControls.Controls;
using ThrottleLibrary.Componentes.AppDB;

namespace ThrottleLibrary
{
    /// <summary>
    /// Editor of the installed applications: one section for each category of the application
    /// database, listing its applications in order. A name opens it in Editar_Nueva; the buttons
    /// beside it move it up or down, or delete it. Nothing is saved here: the database is written
    /// by whoever opened the editor.
    /// </summary>
    public class AppEditor : TLDialog, Editar_Nueva_Listener
    {
        private static Bitmap delete = null;

        public AppEditor()
        {
            Text = "Installed applications";
            MainPanel.PaddingX = (int)(10 / Scale);
            if (delete == null)
            {
                Bitmap icon = Utils.Recursos.delete;
                delete = new Bitmap(icon, (int)(icon.Width / Scale), (int)(icon.Height / Scale));
                icon.Dispose();
            }
            MainMenu menu = new MainMenu();
            menu.MenuItems.Add("Close", new EventHandler(Close_Click));
            Menu = menu;
            LoadCategories();
        }

        /// <summary>
        /// Rebuilds the list from the database; sections that were open stay open (an open
        /// section shows the separator under its header).
        /// </summary>
        public void LoadCategories()
        {
            List<string> open = new List<string>();
            foreach (TLControl c in MainPanel.Controls)
                if (((TLDropDownPanel)c).Controls[2].Visible)
                    open.Add(((TLDropDownPanel)c).Text);
            MainPanel.Controls.Clear();

            List<string> names = new List<string>();
            foreach (Category cat in AppDB.GetInstance().categories.Values)
                names.Add(cat.GetName());
            names.Sort();
            foreach (string name in names)
            {
                Category cat = AppDB.GetInstance().GetCategory(name);
                TLDropDownPanel section = new TLDropDownPanel();
                section.Text = name;
                section.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
                section.PaddingY = (int)(10 / Scale);
                MainPanel.Add(section);

                TLAdvancedInput add = new TLAdvancedInput();
                add.Value = "Add application";
                add.Tag = cat.GetPartialName();
                add.Clicked += new MouseEventHandler(add_Clicked);
                section.Add(add);
                foreach (App app in cat.GetOrderedAppList())
                    section.Add(new AppRow(this, cat, app));
                if (open.Contains(name))
                    section.Click(new Point(0, section.Y));
            }
            MainPanel.Compact();
            Invalidate();
        }

        private void add_Clicked(object sender, MouseEventArgs e)
        {
            Edit(new Editar_Nueva((string)((TLControl)sender).Tag));
        }

        private void Edit(Editar_Nueva dialog)
        {
            dialog.Owner = this;
            dialog.ShowDialog();
            dialog.Dispose();
        }

        /// <summary>
        /// Moving keeps the order the category shows now and changes the place of one application.
        /// </summary>
        private void Move(Category cat, App app, bool up)
        {
            List<string> ids = new List<string>();
            foreach (App a in cat.GetOrderedAppList())
                ids.Add(a.Id);
            cat.SetOrderList(string.Join(",", ids.ToArray()));
            if (up) cat.MoveAppUp(app);
            else cat.MoveAppDown(app);
            LoadCategories();
        }

        private void Delete(App app)
        {
            if (MessageBox.Show("Do you want to remove the application " + app + "?", "Delete application", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                AppDB.GetInstance().removeApp(app);
                LoadCategories();
            }
        }

        private void Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// An application's name with its up, down and delete buttons.
        /// </summary>
        private class AppRow : TLHorizontalPanel
        {
            private TLLabel name = new TLLabel();
            private TLButton up = new TLButton();
            private TLButton down = new TLButton();
            private TLButton remove = new TLButton();

            public AppRow(AppEditor editor, Category cat, App app)
            {
                name.Text = app.ToString();
                up.Picture = RS.DropUp;
                down.Picture = RS.DropDown;
                remove.Picture = delete;
                Add(name);
                Add(up);
                Add(down);
                Add(remove);
                name.Clicked += delegate { editor.Edit(new Editar_Nueva(app)); };
                up.Clicked += delegate { editor.Move(cat, app, true); };
                down.Clicked += delegate { editor.Move(cat, app, false); };
                remove.Clicked += delegate { editor.Delete(app); };
                Resized += new EventHandler(AppRow_Resized);
            }

            private void AppRow_Resized(object sender, EventArgs e)
            {
                name.Width = Width - up.Width - down.Width - remove.Width - 2 * PaddingX;
            }
        }
    }
}
