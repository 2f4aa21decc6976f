/*
 * A collapsible container. Its header is a label with an arrow button. A separator and any later
 * children sit below the header. Every child passes through the overridden Add, which hides it and
 * relays out. Clicking the arrow, or clicking inside the header band, flips ShowChild. That sets
 * every child's visibility to match, keeps the header visible, swaps the arrow picture and re-runs
 * Compact. Compact sizes the panel to just the header when collapsed, or stacks the other children
 * below it when expanded. A flag keeps Compact from re-entering through the Resized events it
 * triggers.
 */
using System;
using System.Linq;

namespace ThrottleControls.Controls {
    public class TLDropDownPanel : TLContainer {
        private TLButton button = new TLButton();
        private TLLabel label = new TLLabel();
        public string Text {
            get {
                return label.Text;
            }
            set {
                label.Text = value;
            }
        }
        bool ShowChild = false;
        public TLDropDownPanel() {
            button.Picture = RS.DropDown;
            this.Add(button);
            this.Add(label);
            this.Add(new TLSeparator());
            // The overridden Add has just hidden these header parts, so they are made visible
            // again; the separator stays hidden until the panel is expanded.
            button.Visible = true;
            label.Visible = true;
            this.Resized += new EventHandler(TLDropDownPanel_Resized);
            button.Clicked += new System.Windows.Forms.MouseEventHandler(button_Clicked);
            this.Clicked += new System.Windows.Forms.MouseEventHandler(TLDropDownPanel_Clicked);
        }

        void TLDropDownPanel_Clicked(object sender, System.Windows.Forms.MouseEventArgs e) {
            // A click within the header's height toggles as well, unless the button was pressed
            // and toggles itself.
            if (e.Y < this.Y + RS.DropDown.Height && !button.MouseIsDown)
                button_Clicked(sender, e);
        }
        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset) {
            label.ForeColor = MouseIsDown ? this.ForeSelectedColor : this.ForeColor;
            label.ForeSelectedColor = MouseIsDown ? this.ForeSelectedColor : this.ForeColor;
            base.Paint(g, offset);
        }

        void button_Clicked(object sender, EventArgs e) {
            // Every child, the separator included, follows the new state. Only the two header
            // parts are forced back to visible below.
            ShowChild = !ShowChild;
            foreach (var ctrl in this.Controls) {
                ctrl.Visible = ShowChild;
            }
            button.Visible = true;
            label.Visible = true;
            if (ShowChild) {
                button.Picture = RS.DropUp;
            } else {
                button.Picture = RS.DropDown;
            }
            this.Compact();
            Invalidate();
        }

        private void TLDropDownPanel_Resized(object sender, EventArgs e) {
            this.Compact();
        }

        public override void Add(TLControl tlc) {
            base.Add(tlc);
            // Children start hidden, matching the collapsed state the panel begins in.
            tlc.Visible = false;
            this.Compact();
            // Each child's resize re-runs the layout, so the panel height follows changes in the
            // content.
            tlc.Resized += new EventHandler(tlc_Resized);
        }

        void tlc_Resized(object sender, EventArgs e) {
            this.Compact();
        }

        bool compacting = false;
        public override void Compact() {
            // Setting Height or child sizes below can raise Resized, which calls Compact again;
            // the flag turns those nested calls into no-ops.
            if (compacting) return;
            this.compacting = true;
            button.X = Width - button.Width - PaddingX;
            if (ShowChild == false) {
                // When collapsed, the panel is exactly as tall as the lower of the label and the
                // button.
                this.Height = Math.Max(label.Bottom, button.Bottom);
                button.Y = (Height - button.Height) / 2;
                label.Width = Width;
                label.Y = (Height - label.Height) / 2;
            } else {
                // Example: header bottom 30 and PaddingY 4 put the first child at y = 34. If it is
                // 10 high, the next child starts at 44 + MarginY. The final height adds PaddingY
                // after the trailing MarginY.
                int y = this.PaddingY + Math.Max(label.Bottom, button.Bottom);
                foreach (TLControl tlc in this.Controls) {
                    if (tlc != button && tlc != label) {
                        tlc.Y = y;
                        tlc.X = this.PaddingX;
                        tlc.Width = this.Width - this.PaddingX * 2;
                        y = tlc.Bottom + this.MarginY;
                    }
                }
                this.Height = y + PaddingY;
            }
            compacting = false;
        }
        protected override void NeedsResize() {
            base.NeedsResize();
            // After the base resize work, the header label takes the panel's font.
            this.label.Font = this.Font;
        }
    }
}
