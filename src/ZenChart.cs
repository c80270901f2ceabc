/*
 * Hosts a DataVisualization chart docked to fill the control, with one chart area named "Main",
 * one bottom legend and one top title, and starts with one series. Property setters store into
 * fields and then call ApplyChartType or ApplyAppearance, which push those fields onto every
 * current series. Series colors alternate by index between SeriesColor and SecondSeriesColor. The
 * AddPoint overloads create a missing series by name before adding to it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace DralaRia.Core
{
    [Category("DralaRiaModernControls"), Description("Modern chart types including line, column, bar, area, pie, and donut"), ToolboxBitmap(typeof(Panel))]
    public class ZenChart : UserControl
    {
        private readonly Chart chart;
        private ZenChartType chartType;
        private string chartTitle = "";
        private bool showLegend = true, showGrid = true, showMarkers = true;
        private Color seriesColor = ZenTheme.Primary, secondSeriesColor = ZenTheme.Accent;
        public ZenChart()
        {
            BackColor = ZenTheme.Surface; ForeColor = ZenTheme.Foreground; MinimumSize = new Size(220, 150); Size = new Size(480, 300);
            // Palette None means series colors come only from the Color values assigned by this
            // class, not from a built-in palette.
            chart = new Chart { Dock = DockStyle.Fill, BackColor = ZenTheme.Surface, Palette = ChartColorPalette.None, AntiAliasing = AntiAliasingStyles.All, TextAntiAliasingQuality = TextAntiAliasingQuality.High };
            var area = new ChartArea("Main") { BackColor = ZenTheme.Surface };
            area.AxisX.LabelStyle.ForeColor = ZenTheme.Muted; area.AxisY.LabelStyle.ForeColor = ZenTheme.Muted;
            area.AxisX.LineColor = ZenTheme.Border; area.AxisY.LineColor = ZenTheme.Border;
            area.AxisX.MajorGrid.LineColor = ZenTheme.Border; area.AxisY.MajorGrid.LineColor = ZenTheme.Border;
            area.AxisX.MajorGrid.Enabled = area.AxisY.MajorGrid.Enabled = true;
            area.AxisX.MajorTickMark.Enabled = area.AxisY.MajorTickMark.Enabled = false;
            area.AxisX.LabelStyle.Font = new Font("Segoe UI", 8F); area.AxisY.LabelStyle.Font = new Font("Segoe UI", 8F);
            area.AxisX.IsMarginVisible = true; area.AxisY.IsStartedFromZero = true;
            chart.ChartAreas.Add(area);
            var legend = new Legend("Legend") { BackColor = ZenTheme.Surface, ForeColor = ZenTheme.Muted, Font = new Font("Segoe UI", 8F), Docking = Docking.Bottom };
            chart.Legends.Add(legend);
            // The title is created empty; ChartTitle later writes into this first title, so it
            // must stay at index 0.
            chart.Titles.Add(new Title("", Docking.Top, new Font("Segoe UI Semibold", 11F), ZenTheme.Foreground));
            Controls.Add(chart);
            AddSeries("Serie 1");
            ApplyAppearance();
        }

        /// <summary>
        /// Series colors, markers, border width and labels set through the inner chart are reset by
        /// the next ApplyAppearance call.
        /// </summary>
        [Browsable(false)] public Chart InnerChart => chart;
        [Category("DralaRia Chart"), DefaultValue("")]
        public string ChartTitle { get => chartTitle; set { chartTitle = value ?? ""; chart.Titles[0].Text = chartTitle; } }
        [Category("DralaRia Chart"), DefaultValue(ZenChartType.Line)]
        public ZenChartType ChartType { get => chartType; set { chartType = value; ApplyChartType(); } }
        [Category("DralaRia Chart"), DefaultValue(true)] public bool ShowLegend { get => showLegend; set { showLegend = value; ApplyAppearance(); } }
        [Category("DralaRia Chart"), DefaultValue(true)] public bool ShowGrid { get => showGrid; set { showGrid = value; ApplyAppearance(); } }
        [Category("DralaRia Chart"), DefaultValue(true)] public bool ShowMarkers { get => showMarkers; set { showMarkers = value; ApplyAppearance(); } }
        [Category("DralaRia Chart")] public Color SeriesColor { get => seriesColor; set { seriesColor = value; ApplyAppearance(); } }
        [Category("DralaRia Chart")] public Color SecondSeriesColor { get => secondSeriesColor; set { secondSeriesColor = value; ApplyAppearance(); } }

        public Series AddSeries(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Enter with a name for this serie.", "name");
            // Color comes from the count before the add, so the first series gets SeriesColor, the
            // second SecondSeriesColor and the third SeriesColor again; ApplyAppearance reapplies
            // the same rule by index.
            var series = new Series(name) { ChartArea = "Main", Legend = "Legend", ChartType = ToNativeType(chartType), BorderWidth = 3, Color = chart.Series.Count % 2 == 0 ? seriesColor : secondSeriesColor };
            chart.Series.Add(series); ApplyAppearance(); return series;
        }
        /// <summary>
        /// Looks the series up by name and, if absent, creates it through AddSeries, so a blank
        /// name throws there; the category string becomes the point's X label.
        /// </summary>
        public void AddPoint(string seriesName, string category, double value) { var s = chart.Series.IndexOf(seriesName) >= 0 ? chart.Series[seriesName] : AddSeries(seriesName); s.Points.AddXY(category, value); }
        public void AddPoint(string seriesName, double value) { var s = chart.Series.IndexOf(seriesName) >= 0 ? chart.Series[seriesName] : AddSeries(seriesName); s.Points.AddY(value); }
        /// <summary>
        /// Keeps every series with its styling and removes only the points.
        /// </summary>
        public void ClearData() { foreach (Series s in chart.Series) s.Points.Clear(); }
        /// <summary>
        /// Removes all series, the default one included; a later AddPoint or AddSeries recreates
        /// them, starting again with SeriesColor.
        /// </summary>
        public void ClearSeries() { chart.Series.Clear(); }

        private void ApplyChartType()
        {
            foreach (Series s in chart.Series) s.ChartType = ToNativeType(chartType);
            var area = chart.ChartAreas[0];
            // Pie and doughnut have no axes, so both axes are turned off for them and set back to
            // automatic for the other types.
            bool circular = chartType == ZenChartType.Pie || chartType == ZenChartType.Doughnut;
            area.AxisX.Enabled = circular ? AxisEnabled.False : AxisEnabled.Auto;
            area.AxisY.Enabled = circular ? AxisEnabled.False : AxisEnabled.Auto;
            ApplyAppearance();
        }
        private void ApplyAppearance()
        {
            if (chart == null) return;
            chart.BackColor = BackColor;
            // The legend stays hidden for pie and doughnut even when ShowLegend is true; those
            // types show value labels on the slices instead.
            chart.Legends[0].Enabled = showLegend && chartType != ZenChartType.Pie && chartType != ZenChartType.Doughnut;
            var area = chart.ChartAreas[0]; area.AxisX.MajorGrid.Enabled = showGrid; area.AxisY.MajorGrid.Enabled = showGrid;
            for (int i = 0; i < chart.Series.Count; i++)
            {
                Series s = chart.Series[i]; s.Color = i % 2 == 0 ? seriesColor : secondSeriesColor; s.BorderWidth = 3;
                // Markers appear only when ShowMarkers is on and the type is Line or Spline;
                // column, bar, area and circular types never get them.
                s.MarkerStyle = showMarkers && (chartType == ZenChartType.Line || chartType == ZenChartType.Spline) ? MarkerStyle.Circle : MarkerStyle.None;
                s.MarkerSize = 7; s.MarkerColor = s.Color;
                s.IsValueShownAsLabel = chartType == ZenChartType.Pie || chartType == ZenChartType.Doughnut;
                s.LabelForeColor = ZenTheme.Foreground;
            }
        }
        private static SeriesChartType ToNativeType(ZenChartType type)
        {
            // Any value without its own case, Line included, maps to the native Line type.
            switch (type) { case ZenChartType.Spline: return SeriesChartType.Spline; case ZenChartType.Column: return SeriesChartType.Column; case ZenChartType.Bar: return SeriesChartType.Bar; case ZenChartType.Area: return SeriesChartType.Area; case ZenChartType.Pie: return SeriesChartType.Pie; case ZenChartType.Doughnut: return SeriesChartType.Doughnut; case ZenChartType.StackedColumn: return SeriesChartType.StackedColumn; default: return SeriesChartType.Line; }
        }
    }
}
