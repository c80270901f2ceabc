/*
 * Checks the smaller themed controls one at a time: property clamping, theme colours at
 * construction, sampled pixels of rendered output, and the effects of clicks on events and
 * visibility. Controls whose drawing or animation is checked are shown through Host first.
 * Clamping and colour checks run on instances that are never shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class SmallControlsTests
    {
        [Fact]
        public void NotificationShowsItsTypeAndDismisses()
        {
            ZenNotification note = new ZenNotification { Type = ZenNotificationType.Error, Text = "Disk full" };
            // The close button is on by default.
            Assert.True(note.ShowCloseButton);
            using (Host.Show(note))
            {
                int dismissed = 0;
                note.Dismissed += (s, e) => dismissed++;
                Assert.Equal("Disk full", Host.Find<Label>(note).Text);
                // The coloured panel follows Type: Error paints it Danger, and switching to
                // Success repaints it Accent.
                Assert.Equal(ZenTheme.Danger, Host.Find<Panel>(note).BackColor);
                note.Type = ZenNotificationType.Success;
                Assert.Equal(ZenTheme.Accent, Host.Find<Panel>(note).BackColor);
                // One click raises Dismissed exactly once and hides the notification.
                Host.Find<Button>(note).PerformClick();
                Assert.Equal(1, dismissed);
                Assert.False(note.Visible);
                note.ShowCloseButton = false;
                Assert.False(note.ShowCloseButton);
            }
        }

        [Fact]
        public void CircularProgressClampsAndDrawsItsShare()
        {
            // Value clamps to 0..100 and Thickness has a floor of 1, so 130 reads back as 100, 0
            // as 1, and -5 as 0.
            ZenCircularProgress progress = new ZenCircularProgress { Value = 130, Thickness = 0 };
            Assert.Equal(100, progress.Value);
            Assert.Equal(1, progress.Thickness);
            progress.Value = -5;
            Assert.Equal(0, progress.Value);
            progress.Thickness = 9;
            progress.Value = 25;
            // A quarter runs clockwise from the top: the top-right of the ring is filled, the
            // bottom-left is still track.
            using (Host.Show(progress)) using (Bitmap image = Host.Render(progress))
            {
                Assert.Equal(progress.ProgressColor.ToArgb(), image.GetPixel(78, 22).ToArgb());
                Assert.Equal(progress.TrackColor.ToArgb(), image.GetPixel(22, 78).ToArgb());
            }
        }

        [Fact]
        public void AnimatedIndicatorsRunStopAndClampTheirSettings()
        {
            ZenLoadingSpinner spinner = new ZenLoadingSpinner { Speed = 1 };
            ZenCodeRain rain = new ZenCodeRain { CellSize = 99, Speed = 999 };
            ZenNeuralConstellation web = new ZenNeuralConstellation { NodeCount = 1 };
            // Out-of-range settings are clamped. Spinner speed 1 rises to 10, rain cell size 99
            // falls to 36 and speed 999 falls to 250, and a node count of 1 rises to 8.
            Assert.Equal(new[] { 10, 36, 250, 8 }, new[] { spinner.Speed, rain.CellSize, rain.Speed, web.NodeCount });
            using (Host.Show(spinner))
            {
                // Pumps the message queue for 300 ms instead of sleeping, so repaints delivered
                // through the message loop on this thread get to run.
                Action wait = () => { DateTime end = DateTime.Now.AddMilliseconds(300); while (DateTime.Now < end) Application.DoEvents(); };
                byte[] first = Host.Snapshot(spinner);
                wait();
                Assert.NotEqual(first, Host.Snapshot(spinner));
                // Once Spinning is off, two snapshots taken 300 ms apart must be identical.
                spinner.Spinning = false;
                byte[] stopped = Host.Snapshot(spinner);
                wait();
                Assert.Equal(stopped, Host.Snapshot(spinner));
            }
            // Running can be switched off on a rain control that was never shown.
            rain.Running = false;
            Assert.False(rain.Running);
        }

        [Fact]
        public void ThemedInputsContainersAndMenusTakeTheTheme()
        {
            // These four take Surface behind Foreground text as soon as they are constructed.
            Control[] surfaces = { new ZenCheckedListBox(), new ZenListBox(), new ZenMaskedTextBox(), new ZenNumericUpDown() };
            foreach (Control c in surfaces) { Assert.Equal(ZenTheme.Surface, c.BackColor); Assert.Equal(ZenTheme.Foreground, c.ForeColor); }
            Assert.Equal(ZenTheme.Foreground, new ZenCheckBox().ForeColor);
            Assert.Equal(ZenTheme.Primary, new ZenDateTimePicker().CalendarTitleBackColor);
            Assert.Equal(ZenTheme.Background, new ZenDataGridView().BackgroundColor);
            Assert.Equal(ZenTheme.Background, new ZenFlowLayoutPanel().BackColor);
            Assert.IsType<ZenMenuRenderer>(new ZenContextMenuStrip().Renderer);

            // The menu bar is drawn flat in Surface by ZenMenuRenderer.
            ZenMenuStrip menu = new ZenMenuStrip();
            menu.Items.Add("File");
            using (Host.Show(menu)) using (Bitmap image = Host.Render(menu))
                Assert.Equal(ZenTheme.Surface.ToArgb(), image.GetPixel(menu.Width - 5, menu.Height / 2).ToArgb());

            ZenComboBox combo = new ZenComboBox();
            using (Host.Show(combo))
            {
                // Items are added after the combo is shown, and selecting index 1 must update
                // Text.
                combo.Items.AddRange(new object[] { "Small", "Large" });
                combo.SelectedIndex = 1;
                Assert.Equal("Large", combo.Text);
                // The rounded border is drawn in Border inside the Surface back colour.
                using (Bitmap image = Host.Render(combo))
                {
                    Assert.Equal(ZenTheme.Border.ToArgb(), image.GetPixel(combo.Width / 2, 0).ToArgb());
                    // The top-left corner falls outside the rounded outline, so it shows no
                    // Border.
                    Assert.NotEqual(ZenTheme.Border.ToArgb(), image.GetPixel(0, 0).ToArgb());
                }
            }
        }

        [Fact]
        public void MediaPlayerChecksItsArguments()
        {
            ZenMediaPlayer player = new ZenMediaPlayer();
            // A blank path throws ArgumentException and an absent file throws
            // FileNotFoundException. Volume clamps to 0..100.
            Assert.Throws<ArgumentException>(() => player.Open(" "));
            Assert.Throws<FileNotFoundException>(() => player.Open(Path.Combine(Path.GetTempPath(), "missing.mp3")));
            player.Volume = 150;
            Assert.Equal(100, player.Volume);
            player.Volume = -5;
            Assert.Equal(0, player.Volume);
        }
    }
}
