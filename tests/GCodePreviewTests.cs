/*
 * Checks how ZenGCodePreview loads G-code from a file into layers of moves, along with its info
 * label, layer TrackBar, and isometric and travel switches. Drawings are compared as byte
 * snapshots. Extruding strokes are counted as greenish pixels on every second row and column.
 * LoadError reports a file with no usable moves.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class GCodePreviewTests
    {
        /// <summary>
        /// The two Z heights make two layers, lower-case g1 still counts as a move, and G21 and
        /// M104 carry no X or Y.
        /// </summary>
        private const string Print =
            "; X99 Y99 in a comment\n" +
            "G21\n" +
            "G1 Z0.2 F300\n" +
            "G1 X10 Y0 E1 (Y-50 in parentheses)\n" +
            "g1 x10 y10 e2\n" +
            "G1 Z0.4\n" +
            "G0 X0 Y10\n" +
            "G1 X0 Y0 E1.5\n" +
            "M104 S200\n";

        private static int AccentPixels(Control surface)
        {
            int count = 0;
            using (Bitmap image = Host.Render(surface))
                for (int x = 0; x < image.Width; x += 2) for (int y = 0; y < image.Height; y += 2)
                {
                    Color c = image.GetPixel(x, y);
                    // A rough colour test: high green and low red are counted as the extrusion
                    // colour.
                    if (c.G > 150 && c.R < 120) count++;
                }
            return count;
        }

        [Fact]
        public void ParsesMovesIntoLayersAndDrawsThem()
        {
            ZenGCodePreview preview = new ZenGCodePreview();
            preview.LoadError += (s, e) => Assert.Fail(e.Message);
            using (Host.Show(preview))
            {
                preview.LoadGCode(Host.TempFile(".gcode", Print));
                // The preview opens on the last layer, index 1 of 2.
                Assert.Equal(2, preview.LayerCount);
                Assert.Equal(1, preview.CurrentLayer);
                // Comments are stripped, so the bounds come from the moves alone.
                Label info = Host.All<Label>(preview)[0];
                // Layer 2 reports 4 moves and layer 1 reports 2, so the count includes the layers
                // below.
                Assert.Equal("Layer 2/2   •   4 moves   •   X 0.0–10.0 mm   Y 0.0–10.0 mm", info.Text);

                Control surface = preview.Controls[0];
                byte[] full = Host.Snapshot(surface);
                // The TrackBar value is the zero-based layer and sets CurrentLayer.
                Host.Find<TrackBar>(preview).Value = 0;
                Assert.Equal(0, preview.CurrentLayer);
                Assert.StartsWith("Layer 1/2   •   2 moves", info.Text);
                Host.Find<TrackBar>(preview).Value = 1;
                preview.IsometricView = true;
                // The isometric view must draw something different from the flat view.
                Assert.NotEqual(full, Host.Snapshot(surface));
            }
        }

        [Fact]
        public void TravelIsHiddenOnRequestAndFilesWithoutMovesRaiseLoadError()
        {
            ZenGCodePreview preview = new ZenGCodePreview();
            using (Host.Show(preview))
            {
                string message = null;
                preview.LoadError += (s, e) => message = e.Message;
                Control surface = preview.Controls[0];
                // E falling (a retract) or absent is travel, drawn dashed and muted.
                preview.LoadGCode(Host.TempFile(".gcode", "G1 X5 Y5 E2\nG1 X9 Y1 E1\nG0 X0 Y0\n"));
                int extruding = AccentPixels(surface);
                byte[] withTravel = Host.Snapshot(surface);
                preview.ShowTravel = false;
                Assert.NotEqual(withTravel, Host.Snapshot(surface));
                Assert.True(extruding > 10);
                // Hiding travel changes the picture but not the number of extrusion pixels.
                Assert.Equal(extruding, AccentPixels(surface));
                // With no E at all, every move is travel and no extrusion pixels remain.
                preview.LoadGCode(Host.TempFile(".gcode", "G1 X5 Y5\nG0 X1 Y1\n"));
                Assert.Equal(0, AccentPixels(surface));

                // G28 and the Z-only move have no X/Y, and G2 is neither G0 nor G1, so no move is
                // found.
                preview.LoadGCode(Host.TempFile(".gcode", "G28\nG1 Z5 E3\nG2 X5 Y5\n"));
                Assert.Equal("Any move G0/G1 with X/Y was found.", message);
                // The failed load also drops the earlier file's layers.
                Assert.Equal(0, preview.LayerCount);
            }
        }
    }
}
