/*
 * Drives ZenColorStudio through its hue TrackBar, hex TextBox and harmony chips, checking that
 * SelectedColor, HexValue and SelectedColorChanged stay in step. The starting colour is #7C5CFF,
 * and hex text only takes effect when Enter is pressed.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class ColorStudioTests
    {
        [Fact]
        public void PicksAColourBySlidersHexAndHarmonyChips()
        {
            ZenColorStudio studio = new ZenColorStudio();
            using (Host.Show(studio))
            {
                int changes = 0;
                studio.SelectedColorChanged += (s, e) => changes++;
                Assert.Equal("#7C5CFF", studio.HexValue);
                // Setting SelectedColor directly raises SelectedColorChanged exactly once.
                studio.SelectedColor = Color.FromArgb(255, 0, 0);
                Assert.Equal(1, changes);
                // The first TrackBar in depth-first order is hue, and pure red sits at hue 0.
                TrackBar hue = Host.All<TrackBar>(studio)[0];
                Assert.Equal(0, hue.Value);
                // Moving hue to 120 while keeping red's full saturation and brightness gives pure
                // green.
                hue.Value = 120;
                Assert.Equal("#00FF00", studio.HexValue);

                TextBox hex = Host.Find<TextBox>(studio);
                hex.Text = "#3366cc";
                // Lower-case digits are accepted; HexValue reads back in upper case.
                Host.Key(hex, Keys.Enter);
                Assert.Equal(Color.FromArgb(51, 102, 204).ToArgb(), studio.SelectedColor.ToArgb());
                // Bad digits revert the text; another length is left as typed.
                hex.Text = "#GG0000";
                Host.Key(hex, Keys.Enter);
                Assert.Equal("#3366CC", hex.Text);
                hex.Text = "#123";
                Host.Key(hex, Keys.Enter);
                Assert.Equal("#123", hex.Text);
                Assert.Equal("#3366CC", studio.HexValue);

                // The fourth chip is the complement; clicking it selects it.
                studio.SelectedColor = Color.FromArgb(255, 0, 0);
                Panel complement = (Panel)Host.Find<FlowLayoutPanel>(studio).Controls[3];
                Assert.Equal(Color.FromArgb(0, 255, 255).ToArgb(), complement.BackColor.ToArgb());
                Host.Raise(complement, "OnClick", System.EventArgs.Empty);
                Assert.Equal("#00FFFF", studio.HexValue);
            }
        }
    }
}
