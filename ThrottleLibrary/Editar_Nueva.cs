/*
 * Lets the user create a launcher App or edit an existing one, setting its path, parameters, icon,
 * name and categories. LoadCategories builds the category TreeView from AppDB. Each check or
 * uncheck runs Categories_AfterCheck, which keeps the hidden categorias box as a comma-separated
 * list of the checked nodes' Tags. Both constructors build the tree before checking any nodes. The
 * Ok item copies the boxes into an App, stores it through AppDB and asks the Owner, which must be
 * an Editar_Nueva_Listener, to reload its categories.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ThrottleLibrary.Componentes.AppDB;
using Microsoft.VisualBasic;

namespace ThrottleLibrary
{
    public class Editar_Nueva : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TextBox nombre;
        /// <summary>
        /// Hidden box holding the comma-separated category list that is saved as App.Categories.
        /// </summary>
        private System.Windows.Forms.TextBox categorias;
		private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox parametros;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox icono;
        private System.Windows.Forms.Button SelectApp;
        private System.Windows.Forms.TextBox exec;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

        /// <summary>
        /// Null when creating an App; set by the App constructor, so Ok replaces that entry instead
        /// of adding a new one.
        /// </summary>
        App app = null;
        private System.Windows.Forms.TreeView Categories;
        private ContextMenu contextMenu1;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private Label label1;
        private System.ComponentModel.IContainer components = null;

        public Editar_Nueva(string category)
        {
            InitializeComponent();
            LoadCategories();
            //Preselect category
            foreach(TreeNode t in this.Categories.Nodes)
            {
                // Only roots and their direct children are searched, and children match on their
                // short text, so "Card" checks the child Card under Games and any other child with
                // that name. Each check raises AfterCheck, so the new app starts with that
                // category in categorias.
                if(t.Text.Equals(category))
                    t.Checked = true;
                foreach(TreeNode t2 in t.Nodes)
                    if(t2.Text.Equals(category))
                        t2.Checked = true;
            }
        }

        public Editar_Nueva(App app)
        {
            this.app = app;
            InitializeComponent();
            LoadCategories();

            //Preselect values from App
            //Marcamos las categorias
            foreach (string ss in app.GetCategories())
            {
                // A string with no slash, or with a slash at index 0, is treated as a root name.
                // Otherwise it splits at the first slash, so "Games/Card" looks for child "Card"
                // under root "Games", the same way LoadCategories names nodes.
                if (ss.IndexOf("/") > 0)
                {

                    string sCat = ss.Substring(0, ss.IndexOf("/"));
                    foreach (TreeNode t in Categories.Nodes)
                    {
                        if (t.Text.Equals(sCat))
                        {
                            foreach (TreeNode t2 in t.Nodes)
                            {
                                if (t2.Text.Equals(ss.Substring(ss.IndexOf("/") + 1)))
                                    t2.Checked = true;
                            }
                        }
                    }
                }
                else
                {
                    foreach (TreeNode t in Categories.Nodes)
                    {
                        if (t.Text.Equals(ss))
                        {
                            t.Checked = true;
                        }
                    }
                }
            }

            //Establecemos los textbox
            if (app.GetExecNoDef() != null)
                exec.Text = app.GetExecNoDef();
            else
                exec.Text = "";
            parametros.Text = app.GetParams();
            nombre.Text = app.GetName();
            if (app.GetIconNoDef() != null)
                icono.Text = app.GetIconNoDef();
            else
                icono.Text = "";
            // Set last because each check above already appended Tags through AfterCheck; this
            // replaces them with the App's stored list.
            categorias.Text = app.GetPlainCategories();
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        private void SelectApp_Click(object sender, EventArgs e)
        {
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            //Guardar

            App _app = new App();

            // An edited app leaves the database under its old name and path before they change, so
            // that it replaces its old entry rather than being added twice.
            if (this.app != null) { _app = this.app; AppDB.GetInstance().removeApp(_app); }

            // An empty path leaves Exec untouched, so an edited App keeps its old path and a new
            // one keeps its default.
            if (exec.Text.Length > 0)
                _app.Exec = exec.Text;
            _app.Param = parametros.Text;
            if (icono.Text.Length > 0) //Si ha introducido el icono lo tenemos en cuenta. Si no lo pondrios en NULL
                _app.Icon = icono.Text;
            _app.Name = nombre.Text;
            _app.Categories = categorias.Text;
            // Title is always the same as Name.
            _app.Title = nombre.Text;

                // The entry is added only after every field is set; then the owner reloads, and
                // the cast throws if the owner is not an Editar_Nueva_Listener.
                AppDB.GetInstance().addApp(_app);

            ((Editar_Nueva_Listener)this.Owner).LoadCategories();
            this.Close();
        }

        private void LoadCategories()
        {
            TreeNode rootNode = null;
           Categories.Nodes.Clear();
            TreeNode subCategory= null;
            List<string> list = new List<string>();
            // Each category name is gathered once, and "all" is left out, so it gets no node.
            foreach(Category cat in AppDB.GetInstance().categories.Values)
            {
                if(!list.Contains(cat.GetName()) && !cat.GetName().Equals("all"))
                {
                    list.Add(cat.GetName());
                }
            }

            // Sorting puts each root right before its children, since "Games" sorts before
            // "Games/Card", and the loop reuses rootNode only while consecutive entries share its
            // name. Games, Games/Card, Office gives root Games tagged "Games" with child Card
            // tagged "Games/Card", then root Office.
            list.Sort();
            int pos = 0;
            foreach(string s in list)
            {
                pos = s.IndexOf("/");
                if (pos > 0)
                {
                    // A child whose root has no entry of its own still gets a root node, tagged with
                    // the root's name.
                    if (rootNode == null || rootNode.Text != s.Substring(0, pos))
                    {
                        rootNode = Categories.Nodes.Add(s.Substring(0, pos));
                        rootNode.Tag = rootNode.Text;
                    }
                    subCategory = rootNode.Nodes.Add(s.Substring(pos + 1));
                    subCategory.Tag = s;
                }
                else
                {
                    rootNode = Categories.Nodes.Add(s);
                    rootNode.Tag = s;
                }
            }

        }

        private void Editar_Nueva_Load(object sender, EventArgs e)
        {
        }

		private void Categories_AfterSelect(object sender, TreeViewEventArgs e)
		{
		}

		private void Categories_AfterSelect_1(object sender, TreeViewEventArgs e)
		{
		}

        private void addCategory(string s)
        {
            // Whole entries are matched, so "Card" is added beside "Games/Card", and an empty name
            // always counts as present.
            if (s.Length == 0 || Array.IndexOf(categorias.Text.Split(','), s) >= 0)
                return;
            // A comma goes only between entries, so the first entry adds none.
            if (categorias.Text.Length > 0)
                categorias.Text += ",";
            categorias.Text += s;

        }

        private void removeCategory(string s)
        {
            // Rebuilds the list without any entry equal to s, so "Games,Office,Games/Card" minus
            // "Games" gives "Office,Games/Card". Removing a child needs its full path.
            string s2 = "";
            foreach (string s3 in categorias.Text.Split(','))
            {
                if (s3 != s)
                {
                    if (s2.Length != 0)
                        s2 += ",";
                    s2 += s3;
                }
            }
            categorias.Text = s2;
        }

        /// <summary>
        /// Tag holds the full "root/child" path, or a root's name.
        /// </summary>
        private void Categories_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Every node built here or added from the context menu gets a Tag, which this needs;
            // checks set in the constructors also land here.
            if (!(e.Node.Checked))
                removeCategory(e.Node.Tag.ToString());
            else
                addCategory(e.Node.Tag.ToString());
        }

        private void menuItem3_Click(object sender, EventArgs e)
        {

            // A child is added only under a selected root; with a child selected nothing happens,
            // so the tree stays two levels deep. The new node exists only in the tree and becomes
            // an App category only once it is checked.
            if (Categories.SelectedNode != null && Categories.SelectedNode.Parent == null)
            {
                string input = Interaction.InputBox("Enter the new category name.", "New category", "", 0, 0);
                string nombre_cat = Categories.SelectedNode.Text + "/" + input;
                TreeNode node = Categories.SelectedNode.Nodes.Add(input);
                node.Tag = nombre_cat;
            }
            else if (Categories.SelectedNode == null)
            {
                // An empty answer still adds a node; if that root is checked it adds nothing,
                // since addCategory ignores empty names.
                string input = Interaction.InputBox("Enter the new category name.", "New category", "", 0, 0);
                string nombre_cat =  input;
                TreeNode node = Categories.Nodes.Add(input);
                node.Tag = nombre_cat;
            }

        }

        private void SelectApp_Click_1(object sender, EventArgs e)
        {
            // The picked file goes straight into exec, and Ok copies it into Exec when it is not
            // empty.
            ThrottleConfig.OpenFileDialog dialog = new ThrottleConfig.OpenFileDialog();
            dialog.Filter = "*.exe,*.lnk";
            dialog.ShowDialog();
            exec.Text = dialog.FileName;
        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            // The picked file fills icono, which Ok copies into Icon only when it is not empty.
            ThrottleConfig.OpenFileDialog dialog = new ThrottleConfig.OpenFileDialog();
            dialog.Filter = "*.ico,*.png";
            dialog.ShowDialog();
            icono.Text = dialog.FileName;
        }

        private void menuItem4_Click(object sender, EventArgs e)
        {
            // Adds a root whatever node is selected; its Tag is the plain name, as LoadCategories
            // gives roots.
            string input = Interaction.InputBox("Enter the new category name.", "New category", "", 0, 0);
            string nombre_cat = input;
            TreeNode node = Categories.Nodes.Add(input);
            node.Tag = nombre_cat;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Categories has CheckBoxes on and a context menu that adds child and root categories;
        /// categorias is created but hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.nombre = new System.Windows.Forms.TextBox();
            this.categorias = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.parametros = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.icono = new System.Windows.Forms.TextBox();
            this.SelectApp = new System.Windows.Forms.Button();
            this.exec = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.Categories = new System.Windows.Forms.TreeView();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Ok";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Cancel";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // nombre
            // 
            this.nombre.Location = new System.Drawing.Point(69, 7);
            this.nombre.Name = "nombre";
            this.nombre.Size = new System.Drawing.Size(165, 21);
            this.nombre.TabIndex = 40;
            // 
            // categorias
            // 
            this.categorias.Location = new System.Drawing.Point(181, 115);
            this.categorias.Name = "categorias";
            this.categorias.Size = new System.Drawing.Size(53, 21);
            this.categorias.TabIndex = 38;
            this.categorias.Visible = false;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(0, 115);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(231, 34);
            this.label6.Text = "Categories where the app will be included:";
            // 
            // parametros
            // 
            this.parametros.Location = new System.Drawing.Point(69, 61);
            this.parametros.Name = "parametros";
            this.parametros.Size = new System.Drawing.Size(165, 21);
            this.parametros.TabIndex = 37;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(209, 88);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(25, 21);
            this.button1.TabIndex = 36;
            this.button1.Text = "...";
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // icono
            // 
            this.icono.Location = new System.Drawing.Point(69, 88);
            this.icono.Name = "icono";
            this.icono.Size = new System.Drawing.Size(144, 21);
            this.icono.TabIndex = 35;
            // 
            // SelectApp
            // 
            this.SelectApp.Location = new System.Drawing.Point(209, 34);
            this.SelectApp.Name = "SelectApp";
            this.SelectApp.Size = new System.Drawing.Size(25, 21);
            this.SelectApp.TabIndex = 34;
            this.SelectApp.Text = "...";
            this.SelectApp.Click += new System.EventHandler(this.SelectApp_Click_1);
            // 
            // exec
            // 
            this.exec.Location = new System.Drawing.Point(69, 34);
            this.exec.Name = "exec";
            this.exec.Size = new System.Drawing.Size(144, 21);
            this.exec.TabIndex = 33;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(0, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(70, 20);
            this.label8.Text = "Name (*)";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 62);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 20);
            this.label5.Text = "Params";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(0, 89);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 20);
            this.label4.Text = "Icon";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(0, 35);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 20);
            this.label3.Text = "Path (*)";
            // 
            // Categories
            // 
            this.Categories.CheckBoxes = true;
            this.Categories.ContextMenu = this.contextMenu1;
            this.Categories.Indent = 35;
            this.Categories.Location = new System.Drawing.Point(3, 146);
            this.Categories.Name = "Categories";
            this.Categories.Size = new System.Drawing.Size(231, 102);
            this.Categories.TabIndex = 47;
            this.Categories.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.Categories_AfterCheck);
            this.Categories.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Categories_AfterSelect_1);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.menuItem3);
            this.contextMenu1.MenuItems.Add(this.menuItem4);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Add child category";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Add root category";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(0, 251);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 17);
            this.label1.Text = "(*) Are mandatory";
            // 
            // Editar_Nueva
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Categories);
            this.Controls.Add(this.nombre);
            this.Controls.Add(this.categorias);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.parametros);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.icono);
            this.Controls.Add(this.SelectApp);
            this.Controls.Add(this.exec);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Menu = this.mainMenu1;
            this.Name = "Editar_Nueva";
            this.Text = "Edit App";
            this.Load += new System.EventHandler(this.Editar_Nueva_Load);
            this.ResumeLayout(false);

        }
    }
}
