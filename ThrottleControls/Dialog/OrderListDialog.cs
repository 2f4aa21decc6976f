/*
 * A dialog for choosing and ordering options. Each option is a horizontal row holding a check box,
 * an up arrow and a down arrow, and each of the three carries its row in Tag. The arrow handlers
 * find their row through Tag, move it one place in MainPanel's control list and compact the panel.
 * Value reports the ticked option texts in their current order, joined by commas. The OK and
 * Cancel menu items set DialogResult and close.
 */
using System;
using System.Collections.Generic;

namespace ThrottleControls.Dialog {
    public partial class OrderListDialog : TLDialog {

        /// <summary>
        /// Only rows of the horizontal panel type are read, and each row's first control is taken
        /// as its check box. A row whose value fails to parse is skipped by the empty catch.
        /// Example: A ticked, B not, C ticked builds ",A,C", returned as "A,C". With nothing ticked
        /// the result is "".
        /// </summary>
        public string Value {
            get {
                string ticked = "";
                foreach (var ctrl in this.MainPanel.Controls) {
                    if (ctrl is Controls.TLHorizontalPanel) {
                        try {
                            if (bool.Parse((ctrl as Controls.TLHorizontalPanel).Controls[0].Value)) {
                                ticked += "," + ((ctrl as Controls.TLHorizontalPanel).Controls[0] as Controls.TLCheckBox).Text;
                            }
                        } catch (Exception) { }
                    }
                }
                return ticked.Length > 0 ? ticked.Substring(1) : "";
            }
        }

        public void Add(string option, bool Selected) {
            Controls.TLHorizontalPanel tlhp = new Controls.TLHorizontalPanel();
            Controls.TLCheckBox tlcb = new Controls.TLCheckBox();
            tlcb.Value = Selected.ToString();
            tlcb.Text = option;
            tlcb.Tag = tlhp;
            Controls.TLButton up = new Controls.TLButton();
            up.Picture = RS.DropUp;
            up.Tag = tlhp;
            up.Clicked += new System.Windows.Forms.MouseEventHandler(up_Clicked);
            Controls.TLButton down = new Controls.TLButton();
            down.Picture = RS.DropDown;
            down.Tag = tlhp;
            down.Clicked += new System.Windows.Forms.MouseEventHandler(down_Clicked);
            tlhp.Add(tlcb);
            tlhp.Add(up);
            tlhp.Add(down);
            this.MainPanel.Add(tlhp);
            // The row width is set here because MainPanel_Resized only widens rows when the panel
            // itself resizes.
            tlhp.Width = this.MainPanel.Width;
        }

        private void down_Clicked(object sender, System.Windows.Forms.MouseEventArgs e) {
            var down=sender as Controls.TLButton;
            var tlhp = down.Tag as Controls.TLHorizontalPanel;
            int pos = this.MainPanel.Controls.IndexOf(tlhp);
            // The last row cannot move down. Remove then Insert at pos + 1 places the row after
            // its former neighbour: [A,B,C] with B at 1 becomes [A,C] and then [A,C,B].
            if (pos < this.MainPanel.Controls.Count - 1) {
                pos += 1;
                this.MainPanel.Controls.Remove(tlhp);
                this.MainPanel.Controls.Insert(pos, tlhp);
                this.MainPanel.Compact();
            }
        }
        private void up_Clicked(object sender, System.Windows.Forms.MouseEventArgs e) {
            var up = sender as Controls.TLButton;
            var tlhp = up.Tag as Controls.TLHorizontalPanel;
            int pos = this.MainPanel.Controls.IndexOf(tlhp);
            // The first row cannot move up. For [A,B,C] with B at 1, the result is [B,A,C].
            if (pos > 0) {
                pos -= 1;
                this.MainPanel.Controls.Remove(tlhp);
                this.MainPanel.Controls.Insert(pos, tlhp);
                this.MainPanel.Compact();
            }
        }
        public OrderListDialog() {
            // The result starts as OK; only the Cancel menu item changes it.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.MainPanel.Resized += new EventHandler(MainPanel_Resized);
            InitializeComponent();
        }

        private void MainPanel_Resized(object sender, EventArgs e) {

            foreach (var ctrl in this.MainPanel.Controls) {
                if (ctrl is Controls.TLHorizontalPanel) {
                    (ctrl as Controls.TLHorizontalPanel).Width = this.MainPanel.Width;
                    (ctrl as Controls.TLHorizontalPanel).Controls[0].Width = this.MainPanel.Width-(ctrl as Controls.TLHorizontalPanel).Controls[1].Width*2;
                }
            }
        }
        private void menuItem2_Click(object sender, EventArgs e) {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void menuItem1_Click(object sender, EventArgs e) {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
    }
}
