/*
 * A path input row: a text box followed by a small "..." input. The text box Value and the row's
 * Value are copied into each other in both directions through their Changed events. A click in the
 * row to the right of the "..." input's left edge raises OpenPathDialog, if anyone has subscribed.
 */
using System;
using System.Windows.Forms;

namespace ThrottleControls.Controls {
    public class TLPath : TLHorizontalPanel {
        private TLTextBox text = new TLTextBox();
        private TLAdvancedInput tlai = new TLAdvancedInput();
        public event EventHandler OpenPathDialog;
        public TLPath() {
            this.Add(text);
            this.Add(tlai);
            tlai.Value = "...";
            // The "..." input is sized from the check box image: 1.2 times its width and the same
            // height.
            tlai.Width = (int)(1.2 * RS.CheckBox_Off.Width);
            tlai.Height = RS.CheckBox_Off.Height;
            this.Resized += new EventHandler(TLPath_Resized);
            this.Changed += new EventHandler(TLPath_Changed);
            text.Changed += new EventHandler(text_Changed);
            this.Clicked += new MouseEventHandler(TLPath_Clicked);
        }

        private void TLPath_Clicked(object sender, MouseEventArgs e) {
            // The click X is compared with the input's left edge plus this row's X, which puts
            // both in the same coordinate space.
            if (e.X > tlai.Left + this.X && OpenPathDialog != null) {
                OpenPathDialog(this, new EventArgs());
            }
        }
        private void text_Changed(object sender, EventArgs e) {
            this.Value = text.Value;
        }

        private void TLPath_Changed(object sender, EventArgs e) {
            text.Value = this.Value;
        }
        private void TLPath_Resized(object sender, EventArgs e) {
            // Example: input height 32 and PaddingY 4 give a row height of 40. With width 240,
            // input width 38 and PaddingX 4, the text box is 194 wide.
            this.Height = tlai.Height + 2 * this.PaddingY;
            text.Width = this.Width - tlai.Width - 2 * this.PaddingX;
        }
    }
}
