/*
 * Builds a demo dialog: one drop-down panel inside MainPanel holds a label, check box, number,
 * text box, combo box, path picker and button. Each control gets its starting Value as a string
 * before it is added. Two handlers tie the controls together. The path control's OpenPathDialog
 * replaces its own Value. The button's Clicked reads the check box and number Values back through
 * the captured locals.
 */
using System;
using System.Windows.Forms;
using ThrottleControls;
using ThrottleControls.Controls;

namespace ControlsExample
{
    /// <summary>
    /// Opens a TLDialog holding a drop-down panel with one control of each kind.
    /// </summary>
    public class Example : TLDialog
    {
        public Example()
        {
            Text = "Controls";
            TLDropDownPanel panel = new TLDropDownPanel();
            panel.Text = "Settings";
            MainPanel.Add(panel);

            TLLabel label = new TLLabel();
            label.Text = "A label whose text is long enough to wrap within the width of the panel.";
            panel.Add(label);

            TLCheckBox check = new TLCheckBox();
            check.Text = "Check box";
            check.Value = "False";
            panel.Add(check);

            TLNumber number = new TLNumber();
            number.Min = 0;
            number.Max = 100;
            number.Value = "50";
            panel.Add(number);

            TLTextBox text = new TLTextBox();
            text.Value = "Text box";
            panel.Add(text);

            TLComboBox combo = new TLComboBox();
            // The entries are added as TLLabel items before Value is set to one of their texts.
            foreach (string s in new string[] { "One", "Two", "Three" })
            {
                TLLabel item = new TLLabel();
                item.Text = s;
                combo.Add(item);
            }
            combo.Value = "One";
            panel.Add(combo);

            TLPath path = new TLPath();
            path.Value = "\\My Documents";
            // The handler sets a fixed path and shows no picker, so every open request leaves the
            // same Value.
            path.OpenPathDialog += delegate { path.Value = "\\Storage Card"; };
            panel.Add(path);

            TLAdvancedInput button = new TLAdvancedInput();
            button.Value = "Button";
            // Values are strings, so they are joined into the message as they stand.
            button.Clicked += delegate { MessageBox.Show("Check box: " + check.Value + ", number: " + number.Value); };
            panel.Add(button);
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new Example());
        }
    }
}
