/*
 * Shows two texts side by side and tints the lines that differ: lines found only on the left are
 * marked removed and lines found only on the right are marked added. The properties, SetTexts and
 * the open buttons all end in Compare. Compare splits both texts into lines, lets BuildRows pair
 * them, and rewrites both editors one row per line so the two sides stay aligned. TextChanged
 * handlers keep the stored texts in step with the editors. Each comparison refreshes the counts
 * and the summary label and raises ComparisonCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Components")]
    [Description("Text comparer table.")]
    public class ZenDiffViewer : UserControl
    {
        private readonly RichTextBox left;
        private readonly RichTextBox right;
        private readonly Label summary;
        private int added;
        private int removed;
        private int unchanged;
        private string leftText = "";
        private string rightText = "";

        [Category("DralaRia Diff")]
        public string LeftText { get { return leftText; } set { leftText = value ?? ""; if (left != null) left.Text = leftText; Compare(); } }

        [Category("DralaRia Diff")]
        public string RightText { get { return rightText; } set { rightText = value ?? ""; if (right != null) right.Text = rightText; Compare(); } }

        public event EventHandler<ZenDiffSummaryEventArgs> ComparisonCompleted;

        public ZenDiffViewer()
        {
            Size = new Size(800, 480);
            BackColor = ZenTheme.Background;

            var top = new Panel { Dock = DockStyle.Top, Height = 38, BackColor = ZenTheme.Surface };
            var openLeft = MakeButton("Open Left", 110);
            var openRight = MakeButton("Open Right", 110);
            var compare = MakeButton("Compare", 86);
            summary = new Label { Dock = DockStyle.Fill, Text = "Choose or paste two texts", ForeColor = ZenTheme.Muted, TextAlign = ContentAlignment.MiddleRight, Padding = new Padding(0, 0, 10, 0) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 320, WrapContents = false };
            buttons.Controls.Add(openLeft); buttons.Controls.Add(openRight); buttons.Controls.Add(compare);
            top.Controls.Add(summary); top.Controls.Add(buttons);

            var split = new SplitContainer { Dock = DockStyle.Fill, BackColor = ZenTheme.Border, SplitterWidth = 4, Panel1MinSize = 80, Panel2MinSize = 80 };
            left = MakeEditor(); right = MakeEditor();
            split.Panel1.Controls.Add(left); split.Panel2.Controls.Add(right);
            // The filled split is added before the top bar so the bar docks first and the split
            // takes the remaining space; the top bar adds its summary before its buttons for the
            // same reason.
            Controls.Add(split); Controls.Add(top);

            openLeft.Click += delegate { LoadFile(true); };
            openRight.Click += delegate { LoadFile(false); };
            compare.Click += delegate { Compare(); };
            // Hand edits update the stored texts but do not recompare; the marking is refreshed
            // only by Compare, a setter or a file load.
            left.TextChanged += delegate { leftText = left.Text; };
            right.TextChanged += delegate { rightText = right.Text; };
        }

        public void SetTexts(string before, string after) { leftText = before ?? ""; rightText = after ?? ""; left.Text = leftText; right.Text = rightText; Compare(); }

        public void Compare()
        {
            if (left == null || right == null) return;
            // The stored texts are compared; text typed by hand reaches them through TextChanged.
            // The rows written below fire TextChanged too, so the texts are put back afterwards and
            // comparing again gives the same result.
            string before = leftText, after = rightText;
            // Windows line ends become \n before splitting, so CRLF and LF texts compare equal
            // line for line. Split always yields at least one element: an empty text is one empty
            // line, and a trailing newline adds a final empty line.
            var a = leftText.Replace("\r\n", "\n").Split('\n');
            var b = rightText.Replace("\r\n", "\n").Split('\n');
            var rows = BuildRows(a, b);
            added = removed = unchanged = 0;
            left.SuspendLayout(); right.SuspendLayout();
            // Both editors are rebuilt, and every row adds one line to each side. A removed row
            // writes an empty line on the right and an added row writes one on the left, which
            // keeps the panes aligned.
            left.Clear(); right.Clear();
            foreach (var r in rows)
            {
                Append(left, r.Left, r.Kind == Kind.Removed ? Color.FromArgb(58, 53, 68) : Color.FromArgb(13, 17, 29), r.Kind == Kind.Removed ? ZenTheme.Danger : ZenTheme.Foreground);
                Append(right, r.Right, r.Kind == Kind.Added ? Color.FromArgb(36, 91, 73) : Color.FromArgb(13, 17, 29), r.Kind == Kind.Added ? ZenTheme.Accent : ZenTheme.Foreground);
                if (r.Kind == Kind.Added) added++; else if (r.Kind == Kind.Removed) removed++; else unchanged++;
            }
            left.ResumeLayout(); right.ResumeLayout();
            leftText = before; rightText = after;
            summary.Text = string.Format("+{0} addeds     −{1} removeds     ={2} equals", added, removed, unchanged);
            var h = ComparisonCompleted;
            if (h != null) h(this, new ZenDiffSummaryEventArgs(added, removed, unchanged));
        }

        /// <summary>
        /// Pairs the lines of a and b into Same, Added and Removed rows in order. Smaller inputs
        /// use a longest-common-subsequence table; larger ones are compared by index.
        /// </summary>
        private static List<Row> BuildRows(string[] a, string[] b)
        {
            var r = new List<Row>();
            // The product is taken in long so large line counts cannot overflow int; for example
            // 1500 by 1001 lines gives 1,501,500, which takes the index path.
            if ((long)a.Length * b.Length > 1500000L)
            {
                int n = Math.Max(a.Length, b.Length);
                for (int i = 0; i < n; i++)
                {
                    string x = i < a.Length ? a[i] : null, y = i < b.Length ? b[i] : null;
                    // Past the end of the shorter text one side is null, so only the other side's
                    // row is added. A differing pair yields a Removed row followed by an Added
                    // row.
                    if (x == y) r.Add(new Row(x, y, Kind.Same)); else { if (x != null) r.Add(new Row(x, "", Kind.Removed)); if (y != null) r.Add(new Row("", y, Kind.Added)); }
                }
                return r;
            }
            int la = a.Length, lb = b.Length;
            // d[i, j] is the length of the longest common subsequence of a from i and b from j;
            // the extra last row and column stay zero as the empty-suffix case.
            var d = new int[la + 1, lb + 1];
            for (int i = la - 1; i >= 0; i--)
                for (int j = lb - 1; j >= 0; j--)
                    d[i, j] = a[i] == b[j] ? d[i + 1, j + 1] + 1 : Math.Max(d[i + 1, j], d[i, j + 1]);
            int x2 = 0, y2 = 0;
            while (x2 < la || y2 < lb)
            {
                // Equal lines are taken together. Otherwise an Added row is written when skipping
                // b's line keeps at least as long a common subsequence as skipping a's line, so on
                // a tie the addition comes first. Example a = x, y and b = y, z: d[0,1] is 0 and
                // d[1,0] is 1, so x is Removed, y is Same, then z is Added once a is used up.
                if (x2 < la && y2 < lb && a[x2] == b[y2]) { r.Add(new Row(a[x2++], b[y2++], Kind.Same)); continue; }
                if (y2 < lb && (x2 == la || d[x2, y2 + 1] >= d[x2 + 1, y2])) r.Add(new Row("", b[y2++], Kind.Added));
                else r.Add(new Row(a[x2++], "", Kind.Removed));
            }
            return r;
        }

        private sealed class Row { public string Left, Right; public Kind Kind; public Row(string l, string r, Kind k) { Left = l; Right = r; Kind = k; } }
        private enum Kind { Same, Added, Removed }

        private static void Append(RichTextBox box, string text, Color back, Color fore)
        {
            // Colors only the span just appended, then collapses the selection to the end so the
            // next append starts unstyled.
            int start = box.TextLength;
            box.AppendText(text + Environment.NewLine);
            box.Select(start, box.TextLength - start);
            box.SelectionBackColor = back; box.SelectionColor = fore; box.Select(box.TextLength, 0);
        }
        private void LoadFile(bool isLeft)
        {
            // A file that can't be read, such as one locked by another program, is reported in a
            // dialog and leaves both texts as they were.
            using (var open = new OpenFileDialog { Filter = "Text|*.txt;*.cs;*.json;*.xml;*.md;*.log|All Files|*.*" })
                if (open.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    // Setting the box text fires TextChanged, which stores it as that side's text
                    // before Compare runs.
                    try { if (isLeft) left.Text = File.ReadAllText(open.FileName); else right.Text = File.ReadAllText(open.FileName); }
                    catch (Exception ex) { MessageBox.Show(FindForm(), ex.Message, "ZenDiffViewer", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    Compare();
                }
        }
        private static Button MakeButton(string text, int width)
        {
            return new Button { Text = text, Width = width, Height = 28, FlatStyle = FlatStyle.Flat, BackColor = ZenTheme.SurfaceRaised, ForeColor = ZenTheme.Foreground, Font = new Font("Segoe UI", 8F), Margin = new Padding(2, 4, 2, 2) };
        }
        private static RichTextBox MakeEditor() { return new RichTextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, BackColor = Color.FromArgb(13, 17, 29), ForeColor = ZenTheme.Foreground, Font = new Font("Consolas", 9F), WordWrap = false, AcceptsTab = true, HideSelection = false }; }
    }
}
