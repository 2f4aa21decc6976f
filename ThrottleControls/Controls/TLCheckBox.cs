/*
 * A check box built as a container holding a label and an image button. The checked state lives in
 * the inherited string Value as "True" or "False". A button click flips that text. The Changed
 * event then swaps the button picture between the on and off images. Resize events from the box,
 * the label or the button all re-run one layout step, which places the button at the right and
 * centres both parts vertically.
 */
using System;
using System.Linq;

namespace ThrottleControls.Controls {
    public class TLCheckBox : TLContainer {
        private TLButton button;
        private TLLabel label;
        public string Text {
            get {
                return label.Text;
            }
            set {
                label.Text = value;
            }
        }
        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset) {
            // While the mouse is down, both label colours become the selected colour, so the label
            // shows as highlighted whatever its own state.
            label.ForeColor = MouseIsDown ? this.ForeSelectedColor : this.ForeColor;
            label.ForeSelectedColor = MouseIsDown ? this.ForeSelectedColor : this.ForeColor;
            base.Paint(g, offset);
        }
        public TLCheckBox() {
            button = new TLButton();
            button.Picture = RS.CheckBox_Off;
            label = new TLLabel();
            this.Add(label);
            this.Add(button);
            button.Clicked += new System.Windows.Forms.MouseEventHandler(TLCheckBox_Clicked);
            this.Changed += new EventHandler(TLCheckBox_Changed);
            this.Resized += new EventHandler(TLCheckBox_Resized);
            label.Resized += new EventHandler(TLCheckBox_Resized);
            button.Resized += new EventHandler(TLCheckBox_Resized);
        }

        private void TLCheckBox_Resized(object sender, EventArgs e) {
            // The row height uses the off image's height. For example, a label 20 high, an image
            // 32 high and PaddingY 4 give h = 40, button Y = (40 - 32) / 2 = 4 and label Y = (40 -
            // 20) / 2 = 10.
            int h = Math.Max(label.Height, RS.CheckBox_Off.Height) + 2 * PaddingY;
            button.X = Width - button.Width - PaddingX;
            button.Y = (h - button.Height) / 2;
            label.Width = Width;
            label.Y = (h - label.Height) / 2;

            this.Height = h;
        }

        void TLCheckBox_Changed(object sender, EventArgs e) {
            button.Picture = GetValue() ? RS.CheckBox_On : RS.CheckBox_Off;
            Invalidate();
        }

        void TLCheckBox_Clicked(object sender, EventArgs e) {
            // The toggle goes through Value as text, and the Changed handler then updates the
            // picture.
            this.Value = (!GetValue()).ToString();
            Invalidate();
        }

        private bool GetValue() {
            // Any Value that bool.Parse rejects counts as unchecked rather than raising an error.
            try {
                return bool.Parse(this.Value);
            } catch (Exception) {
                return false;
            }
        }
    }
}
