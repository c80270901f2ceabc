/*
 * Edits a color through hue, saturation and brightness sliders, a HEX text box and five clickable
 * harmony chips, all kept in sync with the selected field. Slider moves go through UpdateFromHsv.
 * The SelectedColor setter, the HEX box and chip clicks go through UpdateFromColor, which moves
 * the sliders with the updating flag raised so their change events do not recompute the color from
 * rounded slider values. Both paths end in ApplyColor, which refreshes swatch, HEX text and chips
 * and raises SelectedColorChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Components"), Description("HSV color studio with HEX codes and instantly generated harmonic palettes.")]
    public class ZenColorStudio : UserControl
    {
        private readonly TrackBar hue, saturation, brightness;
        private readonly TextBox hex;
        private readonly Panel swatch;
        private readonly Panel[] chips = new Panel[5];
        private Color selected = ZenTheme.Primary;
        /// <summary>
        /// True while UpdateFromColor is moving the sliders; UpdateFromHsv ignores slider events
        /// during that time.
        /// </summary>
        private bool updating;
        public event EventHandler SelectedColorChanged;
        [Category("DralaRia Color"), DefaultValue(typeof(Color), "124, 92, 255")]
        public Color SelectedColor { get { return selected; } set { selected = value; UpdateFromColor(value); } }
        /// <summary>
        /// Alpha is ignored; the default (124, 92, 255) gives "#7C5CFF".
        /// </summary>
        [Browsable(false)] public string HexValue { get { return "#" + selected.R.ToString("X2") + selected.G.ToString("X2") + selected.B.ToString("X2"); } }

        public ZenColorStudio()
        {
            Size = new Size(420, 300); MinimumSize = new Size(300, 250); BackColor = ZenTheme.Surface;
            var title = new Label { Dock = DockStyle.Top, Height = 35, Text = "COLOR STUDIO", Font = new Font("Segoe UI Semibold", 10F), ForeColor = ZenTheme.Foreground, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10, 0, 0, 0) };
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 5, Padding = new Padding(10), BackColor = ZenTheme.Surface };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 94F)); table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // Rows 0 to 2 and row 4 share the height at 20% each, while row 3, the preview, is
            // fixed at 38 pixels.
            for (int i = 0; i < 5; i++) table.RowStyles.Add(new RowStyle(i == 3 ? SizeType.Absolute : SizeType.Percent, i == 3 ? 38F : 20F));
            hue = MakeSlider(0, 359); saturation = MakeSlider(0, 100); brightness = MakeSlider(0, 100);
            AddRow(table, 0, "HUE", hue); AddRow(table, 1, "SATURATION", saturation); AddRow(table, 2, "BRIGHTNESS", brightness);
            swatch = new Panel { Dock = DockStyle.Fill, BackColor = selected, Margin = new Padding(3) };
            hex = new TextBox { Dock = DockStyle.Fill, Text = "#7C5CFF", BackColor = ZenTheme.SurfaceRaised, ForeColor = ZenTheme.Foreground, Font = new Font("Consolas", 11F), BorderStyle = BorderStyle.FixedSingle, TextAlign = HorizontalAlignment.Center };
            var previewPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Margin = new Padding(0) };
            previewPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F)); previewPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 112F));
            previewPanel.Controls.Add(swatch, 0, 0); previewPanel.Controls.Add(hex, 1, 0);
            table.Controls.Add(MakeLabel("PREVIEW"), 0, 3); table.Controls.Add(previewPanel, 1, 3);
            var harmony = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, BackColor = ZenTheme.Surface, Padding = new Padding(0, 4, 0, 0) };
            for (int i = 0; i < chips.Length; i++)
            {
                var chip = new Panel { Size = new Size(34, 25), Margin = new Padding(2), BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Hand };
                chips[i] = chip; harmony.Controls.Add(chip);
                // Each lambda captures its own loop-scoped chip; clicking a chip makes its color
                // the selection, which in turn regenerates all chips around it.
                chip.Click += (s, e) => SelectedColor = chip.BackColor;
            }
            table.Controls.Add(MakeLabel("HARMONY"), 0, 4); table.Controls.Add(harmony, 1, 4);
            Controls.Add(table); Controls.Add(title);
            hue.ValueChanged += (s, e) => UpdateFromHsv(); saturation.ValueChanged += (s, e) => UpdateFromHsv(); brightness.ValueChanged += (s, e) => UpdateFromHsv();
            // Enter applies the typed code; suppressing the key press keeps the Return from
            // reaching the text box.
            hex.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { ApplyHex(); e.SuppressKeyPress = true; } };
            hex.Leave += (s, e) => ApplyHex();
            // Initial sync so sliders, swatch, HEX text and chips all match the starting color.
            UpdateFromColor(selected);
        }

        private static TrackBar MakeSlider(int min, int max) { return new TrackBar { Dock = DockStyle.Fill, Minimum = min, Maximum = max, TickStyle = TickStyle.None, SmallChange = 1, LargeChange = 10, Height = 30, BackColor = ZenTheme.Surface }; }
        private static Label MakeLabel(string text) { return new Label { Dock = DockStyle.Fill, Text = text, Font = new Font("Segoe UI", 7.5F, FontStyle.Bold), ForeColor = ZenTheme.Muted, TextAlign = ContentAlignment.MiddleLeft }; }
        private static void AddRow(TableLayoutPanel table, int row, string label, Control control) { table.Controls.Add(MakeLabel(label), 0, row); table.Controls.Add(control, 1, row); }
        private void UpdateFromColor(Color c)
        {
            if (hue == null) return;
            updating = true; float h, s, v; RgbToHsv(c, out h, out s, out v);
            // Results are truncated to integers and clamped to slider ranges, so saturation 0.648
            // becomes 64.
            hue.Value = Math.Max(hue.Minimum, Math.Min(hue.Maximum, (int)h)); saturation.Value = Math.Max(0, Math.Min(100, (int)(s * 100))); brightness.Value = Math.Max(0, Math.Min(100, (int)(v * 100)));
            updating = false; ApplyColor(c);
        }
        private void UpdateFromHsv()
        {
            if (updating) return;
            ApplyColor(HsvToRgb(hue.Value, saturation.Value / 100F, brightness.Value / 100F));
        }
        private void ApplyColor(Color c)
        {
            // Setting hex.Text here does not re-enter ApplyHex, which runs only on Enter or Leave;
            // the event fires even when the color is unchanged.
            selected = c; swatch.BackColor = c; hex.Text = HexValue; UpdatePalette();
            var handler = SelectedColorChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        private void ApplyHex()
        {
            string value = hex.Text.Trim().TrimStart('#');
            // Only exactly six hex digits are applied; other lengths such as "#12AB" are ignored
            // and the text stays as typed, while six invalid characters make FromHtml throw and
            // the text is reset to the current value.
            try { if (value.Length == 6) SelectedColor = ColorTranslator.FromHtml("#" + value); }
            catch { hex.Text = HexValue; }
        }
        private void UpdatePalette()
        {
            if (chips[0] == null) return;
            float h, s, v; RgbToHsv(selected, out h, out s, out v);
            // Chips keep the saturation and use the hue shifted by 0, 30, 60, 180 and 210 degrees,
            // wrapped at 360, with brightness at least 0.35; hue 250 yields 250, 280, 310, 70 and
            // 100.
            float[] offsets = { 0, 30, 60, 180, 210 };
            for (int i = 0; i < chips.Length; i++) chips[i].BackColor = HsvToRgb((h + offsets[i]) % 360F, s, Math.Max(.35F, v));
        }
        private static void RgbToHsv(Color c, out float h, out float s, out float v)
        {
            float r = c.R / 255F, g = c.G / 255F, b = c.B / 255F, max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), delta = max - min;
            // Hue in degrees comes from whichever channel is largest; the modulo can give a
            // negative value for red-dominant colors, which the next line moves into 0 to 360.
            // Pure red (255, 0, 0) gives 0.
            h = 0; if (delta > 0) { if (max == r) h = 60F * (((g - b) / delta) % 6); else if (max == g) h = 60F * (((b - r) / delta) + 2); else h = 60F * (((r - g) / delta) + 4); }
            if (h < 0) h += 360F; s = max == 0 ? 0 : delta / max; v = max;
        }
        private static Color HsvToRgb(float h, float s, float v)
        {
            // Sector conversion with chroma c, intermediate x and offset m; for h 120, s 1, v 1
            // this gives c 1, x 0, m 0 and so pure green (0, 255, 0).
            float c = v * s, x = c * (1 - Math.Abs((h / 60F) % 2 - 1)), m = v - c, r = 0, g = 0, b = 0;
            if (h < 60) { r = c; g = x; } else if (h < 120) { r = x; g = c; } else if (h < 180) { g = c; b = x; } else if (h < 240) { g = x; b = c; } else if (h < 300) { r = x; b = c; } else { r = c; b = x; }
            // Channels are truncated, not rounded, when scaled to 0 to 255.
            return Color.FromArgb((int)((r + m) * 255), (int)((g + m) * 255), (int)((b + m) * 255));
        }
    }
}
