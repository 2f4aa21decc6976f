using Xunit;
using ThrottleControls.Controls;

namespace Tests.Controls
{
    public class SmokeTests
    {
        [Fact]
        public void LabelWraps()
        {
            TLLabel l = new TLLabel();
            l.Width = 400;
            l.Text = "one two three four five six seven eight nine ten";
            int h = l.Height;
            l.Width = 60;
            Assert.True(l.Height > h, l.Height + " " + h);
        }
    }
}
