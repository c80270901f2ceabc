/*
 * Checks ZenDiffViewer's line diff. Totals arrive through ComparisonCompleted, the two
 * RichTextBoxes are aligned with blank filler rows, and added and removed lines are coloured
 * Accent and Danger. SetTexts, Compare and setting either text property each run a comparison. The
 * theory cases check the longest-common-subsequence counts, and the large input checks the
 * fallback to pairing by position.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class DiffViewerTests
    {
        [Fact]
        public void ComparesTwoTextsIntoColouredRowsAndTotals()
        {
            ZenDiffViewer viewer = new ZenDiffViewer();
            using (Host.Show(viewer))
            {
                ZenDiffSummaryEventArgs totals = null;
                viewer.ComparisonCompleted += (s, e) => totals = e;
                // CRLF and LF lines compare equal; on a tie the added row comes first.
                viewer.SetTexts("a\r\nb\nc", "a\nx\nc\nd");
                // Lines a and c are common, x and d are added and b is removed, giving 2 added, 1
                // removed and 2 unchanged.
                Assert.Equal(new[] { 2, 1, 2 }, new[] { totals.Added, totals.Removed, totals.Unchanged });
                SplitContainer split = Host.Find<SplitContainer>(viewer);
                RichTextBox left = (RichTextBox)split.Panel1.Controls[0], right = (RichTextBox)split.Panel2.Controls[0];
                // Each side gets a blank row wherever the other side has a line of its own, so
                // both boxes have the same number of rows.
                Assert.Equal(new[] { "a", "", "b", "c", "", "" }, left.Lines);
                Assert.Equal(new[] { "a", "x", "", "c", "d", "" }, right.Lines);
                right.Select(right.Text.IndexOf('x'), 1);
                Assert.Equal(ZenTheme.Accent.ToArgb(), right.SelectionColor.ToArgb());
                left.Select(left.Text.IndexOf('b'), 1);
                Assert.Equal(ZenTheme.Danger.ToArgb(), left.SelectionColor.ToArgb());
                // The texts read back as given, and comparing again gives the same totals.
                Assert.Equal("a\nx\nc\nd", viewer.RightText);
                viewer.Compare();
                Assert.Equal(new[] { 2, 1, 2 }, new[] { totals.Added, totals.Removed, totals.Unchanged });

                viewer.LeftText = "one";
                viewer.RightText = "one";
                // Each property set compares again; after the second one the texts match and count
                // one unchanged line.
                Assert.Equal(new[] { 0, 0, 1 }, new[] { totals.Added, totals.Removed, totals.Unchanged });
            }
        }

        /// <summary>
        /// Moving "a" to the end leaves b, c, d as the common run, so one line is added and one
        /// removed. Two empty texts count as one unchanged empty line. An empty right side counts
        /// as one added empty line against x and y removed.
        /// </summary>
        [Theory]
        [InlineData("a\nb\nc\nd", "b\nc\nd\na", 1, 1, 3)]
        [InlineData("", "", 0, 0, 1)]
        [InlineData("x\ny", "", 1, 2, 0)]
        public void FindsTheLongestCommonSubsequence(string before, string after, int added, int removed, int unchanged)
        {
            ZenDiffViewer viewer = new ZenDiffViewer();
            ZenDiffSummaryEventArgs totals = null;
            viewer.ComparisonCompleted += (s, e) => totals = e;
            viewer.SetTexts(before, after);
            Assert.Equal(new[] { added, removed, unchanged }, new[] { totals.Added, totals.Removed, totals.Unchanged });
        }

        [Fact]
        public void PairsLinesOneByOneWhenTheTableWouldBeTooLarge()
        {
            ZenDiffViewer viewer = new ZenDiffViewer();
            ZenDiffSummaryEventArgs totals = null;
            viewer.ComparisonCompleted += (s, e) => totals = e;
            // With 1300 and 1301 lines, the comparison is expected to skip the table and pair
            // lines by position.
            string[] lines = Enumerable.Range(0, 1300).Select(i => "line " + i).ToArray();
            string[] changed = (string[])lines.Clone();
            changed[5] = "changed";
            // A shift by one line would match all but one line in the table, but pairs none here.
            viewer.SetTexts(string.Join("\n", lines), string.Join("\n", new[] { "new" }.Concat(changed)));
            // Paired by position, the leading "new" shifts every row by one, so no pair is equal:
            // all 1301 lines are added, all 1300 removed and none unchanged.
            Assert.Equal(new[] { 1301, 1300, 0 }, new[] { totals.Added, totals.Removed, totals.Unchanged });
        }
    }
}
