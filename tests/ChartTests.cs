/*
 * Checks ZenChart through its InnerChart. On a shown form, every ZenChartType must paint the first
 * series in SeriesColor. AddPoint creates a named series the first time it sees the name, with
 * SeriesColor and SecondSeriesColor taking turns by position. The circular types switch off the
 * legend and axes, and the other types bring them back. ClearData keeps the series but empties
 * their points, while ClearSeries drops them so the colours start again from SeriesColor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class ChartTests
    {
        [Fact]
        public void ChartsSeriesOfPointsAsEveryType()
        {
            // The title is set before the chart is shown, and the inner chart's first title must
            // carry it.
            ZenChart chart = new ZenChart { ChartTitle = "Sales", Size = new Size(480, 300) };
            using (Host.Show(chart))
            {
                // Two series with two points each, so every chart type is drawn from the same
                // data.
                chart.AddPoint("Serie 1", "Jan", 3); chart.AddPoint("Serie 1", "Feb", 5);
                chart.AddPoint("Returns", "Jan", 1); chart.AddPoint("Returns", "Feb", 2);
                Assert.Equal("Sales", chart.InnerChart.Titles[0].Text);
                // Enum.GetValues yields every declared ZenChartType, so a type added later is
                // covered without touching this loop.
                foreach (ZenChartType type in Enum.GetValues(typeof(ZenChartType)))
                {
                    chart.ChartType = type;
                    // Each type draws the first series in SeriesColor.
                    int painted = Host.Count(chart.InnerChart, chart.SeriesColor);
                    // Host.Count matches ARGB exactly, so blended edge pixels are not counted; the
                    // bar of 20 only asks that some solid area was painted in the series colour.
                    Assert.True(painted > 20, type + " drew " + painted + " pixels of the series colour");
                }
            }
        }

        [Fact]
        public void AddPointMakesSeriesOnDemandWithAlternatingColours()
        {
            ZenChart chart = new ZenChart();
            // Both the name-and-value overload and the name-category-value overload create the
            // series when the name is new.
            chart.AddPoint("Serie 1", 4);
            chart.AddPoint("Returns", "Jan", 1);
            chart.AddPoint("Refunds", 2);
            SeriesCollection series = chart.InnerChart.Series;
            Assert.Equal(new[] { "Serie 1", "Returns", "Refunds" }, series.Select(s => s.Name).ToArray());
            // Colour goes by position: the first and third series get SeriesColor and the second
            // gets SecondSeriesColor.
            Assert.Equal(new[] { chart.SeriesColor, chart.SecondSeriesColor, chart.SeriesColor }, series.Select(s => s.Color).ToArray());
            Assert.Equal(1, series["Returns"].Points.Count);
            // A name that is only whitespace is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => chart.AddSeries(" "));

            chart.ClearData();
            // ClearData leaves all three series in place and only removes their points.
            Assert.Equal(3, series.Count);
            Assert.All(series, s => Assert.Empty(s.Points));
            // After ClearSeries the alternation starts over, so the next new series sits at index
            // 0 and gets SeriesColor again.
            chart.ClearSeries();
            chart.AddPoint("Returns", 1);
            Assert.Equal("Returns", series[0].Name);
            Assert.Equal(chart.SeriesColor, series[0].Color);
        }

        [Fact]
        public void CircularTypesHideLegendAndAxesAndLabelTheirSlices()
        {
            ZenChart chart = new ZenChart();
            Chart inner = chart.InnerChart;
            // Doughnut turns off the legend and both axes, shows values as labels and drops the
            // markers.
            chart.ChartType = ZenChartType.Doughnut;
            Assert.False(inner.Legends[0].Enabled);
            Assert.Equal(AxisEnabled.False, inner.ChartAreas[0].AxisX.Enabled);
            Assert.Equal(AxisEnabled.False, inner.ChartAreas[0].AxisY.Enabled);
            Assert.True(inner.Series[0].IsValueShownAsLabel);
            Assert.Equal(MarkerStyle.None, inner.Series[0].MarkerStyle);

            // Switching to a non-circular type restores the legend, the X axis and circle markers.
            chart.ChartType = ZenChartType.Spline;
            Assert.True(inner.Legends[0].Enabled);
            Assert.Equal(AxisEnabled.Auto, inner.ChartAreas[0].AxisX.Enabled);
            Assert.Equal(SeriesChartType.Spline, inner.Series[0].ChartType);
            Assert.Equal(MarkerStyle.Circle, inner.Series[0].MarkerStyle);
            // Each switch acts at once on the current series, chart area and legend.
            chart.ShowMarkers = false; chart.ShowGrid = false; chart.ShowLegend = false;
            Assert.Equal(MarkerStyle.None, inner.Series[0].MarkerStyle);
            Assert.False(inner.ChartAreas[0].AxisY.MajorGrid.Enabled);
            Assert.False(inner.Legends[0].Enabled);
        }
    }
}
