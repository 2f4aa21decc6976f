/*
 * Puts single controls in an empty TestDialog and drives them with synthetic taps, presses, moves
 * and queued dialog replies through Ui, checking the text Value each control exposes. Control
 * positions are relative to the dialog's main panel, so points built by hand add MainPanel.X and
 * MainPanel.Y to reach dialog coordinates. Ui.Answer queues the text and the button index for the
 * next input prompt: 0 accepts and 1 cancels.
 */
using System.Drawing;
using ThrottleControls;
using ThrottleControls.Controls;
using Xunit;

namespace Tests.Controls
{
    public class ControlTests
    {
        [Fact]
        public void TappingCheckBoxTogglesIt()
        {
            using (TestDialog d = new TestDialog())
            {
                TLCheckBox check = new TLCheckBox();
                check.Text = "Option";
                check.Value = "False";
                d.MainPanel.Add(check);
                // Only the box part, control 1, toggles the value, and a second tap brings it back
                // to False.
                Ui.Tap(d, check.Controls[1]);
                Assert.Equal("True", check.Value);
                Ui.Tap(d, check.Controls[1]);
                Assert.Equal("False", check.Value);
            }
        }

        [Fact]
        public void TappingBesideAControlReachesNothing()
        {
            using (TestDialog d = new TestDialog())
            {
                TLCheckBox check = new TLCheckBox();
                check.Value = "False";
                d.MainPanel.Add(check);
                // Points on the edge are outside: a tap on the bottom edge row misses.
                Ui.Tap(d, new Point(Ui.Center(d, check.Controls[1]).X, d.MainPanel.Y + check.Bottom));
                Assert.Equal("False", check.Value);
            }
        }

        [Fact]
        public void DraggingSliderChangesItsValue()
        {
            using (TestDialog d = new TestDialog())
            {
                TLNumber number = new TLNumber();
                d.MainPanel.Add(number);
                number.Value = "0";
                Point start = Ui.Center(d, number);
                // The press starts half a slider width right of the control's left edge, on the
                // thumb at value 0.
                start.X = number.X + RS.Slider.Width / 2;
                Ui.Down(d, start);
                // Moving a full control width further right overshoots the track.
                Ui.MoveTo(d, new Point(start.X + number.Width, start.Y));
                Ui.Up(d, new Point(start.X + number.Width, start.Y));
                // Past the end of the track the value stops at Max.
                Assert.Equal("100", number.Value);
                // A horizontal drag on the slider changes the value without moving the panel, so
                // the panel stays unscrolled.
                Assert.Equal(0, d.MainPanel.Y);

                // The second drag starts two pixels inside the right edge, where the thumb sits at
                // 100.
                Ui.Down(d, new Point(number.Right - 2, start.Y));
                // The test places the middle of the track here: the track starts a quarter slider
                // in and spans the width less one and a half sliders, and the thumb centre sits
                // half a slider to the right. For a 200-wide control and a 20-wide slider this is
                // X + 5 + 85 + 10 = X + 100.
                int mid = number.X + RS.Slider.Width / 4 + (number.Width - RS.Slider.Width * 3 / 2) / 2 + RS.Slider.Width / 2;
                Ui.MoveTo(d, new Point(mid, start.Y));
                Ui.Up(d, new Point(mid, start.Y));
                // FValue must equal 50 once both values are rounded to whole numbers.
                Assert.Equal(50, number.FValue, 0);
            }
        }

        [Fact]
        public void NumberTypedInDialogIsClampedAndBadInputIgnored()
        {
            using (TestDialog d = new TestDialog())
            {
                TLNumber number = new TLNumber();
                number.Min = 10;
                number.Max = 20;
                d.MainPanel.Add(number);
                number.Value = "15";
                Ui.Answer("12", 0);
                // 12 lies within 10 to 20 and is taken as it is.
                Ui.Tap(d, number);
                Assert.Equal("12", number.Value);
                Ui.Answer("500", 0);
                Ui.Tap(d, number);
                // 500 is clamped to Max, which is 20.
                Assert.Equal("20", number.Value);
                Ui.Answer("abc", 0);
                Ui.Tap(d, number);
                // Text that is not a number leaves the value unchanged.
                Assert.Equal("20", number.Value);
            }
        }

        [Fact]
        public void TextBoxTakesTextOnOkAndKeepsItOnCancel()
        {
            using (TestDialog d = new TestDialog())
            {
                TLTextBox text = new TLTextBox();
                text.Value = "old";
                d.MainPanel.Add(text);
                Ui.Answer("new", 0);
                Ui.Tap(d, text);
                Assert.Equal("new", text.Value);
                Ui.Answer("other", 1);
                Ui.Tap(d, text);
                // Button 1 cancels, so the earlier text stays.
                Assert.Equal("new", text.Value);
            }
        }

        [Fact]
        public void ComboBoxOpensAndPicksAnItem()
        {
            using (TestDialog d = new TestDialog())
            {
                TLComboBox combo = new TLComboBox();
                TLLabel[] items = new TLLabel[3];
                for (int i = 0; i < 3; i++)
                {
                    items[i] = new TLLabel();
                    items[i].Text = "Item " + i;
                    combo.Add(items[i]);
                }
                d.MainPanel.Add(combo);
                combo.Value = "Item 0";
                int closed = combo.Height;
                // Tapping the middle of the closed header row opens the list.
                Ui.Tap(d, new Point(Ui.Center(d, combo).X, d.MainPanel.Y + combo.Y + closed / 2));
                Assert.True(items[2].Visible);
                // While open, the combo grows to show every item.
                Assert.True(combo.Height > closed);

                Ui.Tap(d, items[2]);
                Assert.Equal("Item 2", combo.Value);
                // Picking an item closes the list and restores the closed height.
                Assert.False(items[2].Visible);
                Assert.Equal(closed, combo.Height);
            }
        }

        [Fact]
        public void DropDownPanelShowsItsChildrenWhenTapped()
        {
            using (TestDialog d = new TestDialog())
            {
                TLDropDownPanel panel = new TLDropDownPanel();
                panel.Text = "Header";
                d.MainPanel.Add(panel);
                TLCheckBox check = new TLCheckBox();
                check.Value = "False";
                panel.Add(check);
                int closed = panel.Height;
                // Children stay hidden while the panel is closed.
                Assert.False(check.Visible);

                // The header is tapped at its right end, at the middle of the drop-down button's
                // width.
                Point header = new Point(d.MainPanel.X + panel.Right - RS.DropDown.Width / 2, d.MainPanel.Y + panel.Y + closed / 2);
                Ui.Tap(d, header);
                Assert.True(check.Visible);
                Assert.True(panel.Height > closed);
                // The controls inside take taps once shown.
                Ui.Tap(d, check.Controls[1]);
                Assert.Equal("True", check.Value);

                // A second tap on the header closes the panel again.
                Ui.Tap(d, header);
                Assert.False(check.Visible);
                Assert.Equal(closed, panel.Height);
                // Below the label, only the button itself is pressed.
                TLControl button = panel.Controls[0];
                // This assert is a precondition: the button reaches at least to the label's
                // bottom, so its last row lies below the label.
                Assert.True(button.Bottom - 1 >= panel.Controls[1].Bottom);
                Ui.Tap(d, new Point(header.X, d.MainPanel.Y + panel.Y + button.Bottom - 1));
                Assert.True(check.Visible);
            }
        }

        [Fact]
        public void LabelWrapsWithinItsWidth()
        {
            TLLabel label = new TLLabel();
            label.Width = 1000;
            label.Text = "A label whose text is long enough to wrap within a narrow width.";
            int oneLine = label.Height;
            Assert.True(oneLine > 0);
            label.Width = 80;
            // Width 80 forces at least three lines; on failure the message shows both heights.
            Assert.True(label.Height >= 3 * oneLine, label.Height + " for one line of " + oneLine);
            label.Autosize = false;
            label.Width = 1000;
            // With Autosize off, widening the label again keeps the wrapped height.
            Assert.True(label.Height >= 3 * oneLine);
        }

        [Fact]
        public void PathFieldOpensItsDialogFromTheButtonAndSharesItsValue()
        {
            using (TestDialog d = new TestDialog())
            {
                TLPath path = new TLPath();
                d.MainPanel.Add(path);
                int opened = 0;
                path.OpenPathDialog += delegate { opened++; path.Value = "\\Storage Card"; };
                TLControl button = path.Controls[1];
                // Only the button, control 1, raises OpenPathDialog. The handler sets Value, and
                // the text part then shows it.
                Ui.Tap(d, button);
                Assert.Equal(1, opened);
                Assert.Equal("\\Storage Card", path.Controls[0].Value);

                Ui.Answer("\\Windows", 0);
                // Tapping the text part opens a text prompt instead, so the event count stays 1
                // and the typed path becomes the value.
                Ui.Tap(d, path.Controls[0]);
                Assert.Equal(1, opened);
                Assert.Equal("\\Windows", path.Value);
            }
        }
    }
}
