// Stand-in for System.Windows.Forms.DataVisualization on Mono (see README): the chart parts that
// src/ZenChart.cs sets. They only hold values; Chart reads them all again at each paint.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// Keeps each property's value by name; every change asks the shown charts to repaint.
    /// </summary>
    public abstract class ChartElement
    {
        protected static readonly Font DefaultFont = new Font("Microsoft Sans Serif", 8F);
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        protected T Get<T>(T fallback, [CallerMemberName] string name = null) { object value; return values.TryGetValue(name, out value) ? (T)value : fallback; }
        protected void Set(object value, [CallerMemberName] string name = null) { values[name] = value; Chart.NotifyChanged(); }
    }

    public abstract class ChartNamedElement : ChartElement
    {
        public string Name { get; private set; }
        protected ChartNamedElement(string name) { Name = name ?? string.Empty; }
    }

    public class ChartElementCollection<T> : Collection<T>
    {
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Chart.NotifyChanged(); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); Chart.NotifyChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Chart.NotifyChanged(); }
        protected override void ClearItems() { base.ClearItems(); Chart.NotifyChanged(); }
    }

    public class SeriesCollection : ChartElementCollection<Series>
    {
        public int IndexOf(string name) { for (int i = 0; i < Count; i++) if (this[i].Name == name) return i; return -1; }
        public Series this[string name] { get { int i = IndexOf(name); if (i < 0) throw new ArgumentException("No series is named '" + name + "'.", "name"); return this[i]; } }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea(string name) : base(name) { AxisX = new Axis(); AxisY = new Axis(); }
        public Color BackColor { get { return Get(Color.White); } set { Set(value); } }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
    }

    public class Axis : ChartElement
    {
        public Axis() { LabelStyle = new LabelStyle(); MajorGrid = new Grid(); MajorTickMark = new TickMark(); }
        public LabelStyle LabelStyle { get; private set; }
        public Grid MajorGrid { get; private set; }
        public TickMark MajorTickMark { get; private set; }
        public Color LineColor { get { return Get(Color.Black); } set { Set(value); } }
        public bool IsMarginVisible { get { return Get(true); } set { Set(value); } }
        public bool IsStartedFromZero { get { return Get(true); } set { Set(value); } }
        public AxisEnabled Enabled { get { return Get(AxisEnabled.Auto); } set { Set(value); } }
    }

    public class LabelStyle : ChartElement
    {
        public Color ForeColor { get { return Get(Color.Black); } set { Set(value); } }
        public Font Font { get { return Get(DefaultFont); } set { Set(value); } }
    }

    public class Grid : ChartElement
    {
        public Color LineColor { get { return Get(Color.Black); } set { Set(value); } }
        public bool Enabled { get { return Get(true); } set { Set(value); } }
    }

    public class TickMark : ChartElement
    {
        public bool Enabled { get { return Get(true); } set { Set(value); } }
    }

    public class Legend : ChartNamedElement
    {
        public Legend(string name) : base(name) { }
        public Color BackColor { get { return Get(Color.White); } set { Set(value); } }
        public Color ForeColor { get { return Get(Color.Black); } set { Set(value); } }
        public Font Font { get { return Get(DefaultFont); } set { Set(value); } }
        public Docking Docking { get { return Get(Docking.Top); } set { Set(value); } }
        public bool Enabled { get { return Get(true); } set { Set(value); } }
    }

    public class Title : ChartElement
    {
        public Title(string text, Docking docking, Font font, Color color) { Text = text; Docking = docking; Font = font; ForeColor = color; }
        public string Text { get { return Get(string.Empty); } set { Set(value ?? string.Empty); } }
        public Docking Docking { get { return Get(Docking.Top); } set { Set(value); } }
        public Font Font { get { return Get(DefaultFont); } set { Set(value); } }
        public Color ForeColor { get { return Get(Color.Black); } set { Set(value); } }
    }

    public class Series : ChartNamedElement
    {
        public Series(string name) : base(name) { Points = new DataPointCollection(); }
        public DataPointCollection Points { get; private set; }
        public string ChartArea { get { return Get(string.Empty); } set { Set(value ?? string.Empty); } }
        public string Legend { get { return Get(string.Empty); } set { Set(value ?? string.Empty); } }
        public SeriesChartType ChartType { get { return Get(SeriesChartType.Column); } set { Set(value); } }
        public int BorderWidth { get { return Get(1); } set { Set(value); } }
        public Color Color { get { return Get(Color.Empty); } set { Set(value); } }
        public MarkerStyle MarkerStyle { get { return Get(MarkerStyle.None); } set { Set(value); } }
        public int MarkerSize { get { return Get(5); } set { Set(value); } }
        public Color MarkerColor { get { return Get(Color.Empty); } set { Set(value); } }
        public bool IsValueShownAsLabel { get { return Get(false); } set { Set(value); } }
        public Color LabelForeColor { get { return Get(Color.Black); } set { Set(value); } }
    }

    /// <summary>
    /// A point added with a text X keeps it as its axis label and stands at its position in the
    /// series, as does a point added with AddY.
    /// </summary>
    public class DataPoint
    {
        internal readonly double XValue, YValue;
        internal readonly string AxisLabel;
        internal DataPoint(double x, double y, string label) { XValue = x; YValue = y; AxisLabel = label; }
    }

    public class DataPointCollection : ChartElementCollection<DataPoint>
    {
        public int AddXY(object xValue, double yValue)
        {
            string label = xValue as string;
            Add(new DataPoint(label == null ? Convert.ToDouble(xValue, CultureInfo.InvariantCulture) : 0, yValue, label ?? string.Empty)); return Count - 1;
        }
        public int AddY(double yValue) { Add(new DataPoint(0, yValue, string.Empty)); return Count - 1; }
    }
}
