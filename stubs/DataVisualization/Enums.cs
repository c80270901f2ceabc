// Stand-in for System.Windows.Forms.DataVisualization on Mono (see README): only the enum values
// that src/ZenChart.cs names.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartColorPalette { None }
    public enum AntiAliasingStyles { All }
    public enum TextAntiAliasingQuality { High }
    public enum Docking { Top, Bottom }
    public enum AxisEnabled { Auto, False }
    public enum MarkerStyle { None, Circle }
    public enum SeriesChartType { Line, Spline, Column, Bar, Area, Pie, Doughnut, StackedColumn }
}
