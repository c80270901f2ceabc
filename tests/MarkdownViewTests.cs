/*
 * Checks how ZenMarkdownView renders Markdown into PreviewControl, a RichTextBox: markers are
 * removed and replaced by fonts, colours and prefixes, both CRLF and LF line ends are read, and
 * Clear empties the preview.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class MarkdownViewTests
    {
        [Fact]
        public void RendersHeadingsQuotesListsFencesAndBold()
        {
            ZenMarkdownView view = new ZenMarkdownView();
            using (Host.Show(view))
            {
                // Line ends mix CRLF and LF, and the fenced "# literal" must not become a heading.
                view.Markdown = "# Title\r\nSome **bold** and **more** text\n- item\n3. third\n> quoted\n```\n# literal\n```\n## Part";
                RichTextBox box = view.PreviewControl;
                // Bullets become "  •  ", numbered items keep their number, and quotes get "  │
                // "; blank lines are dropped before comparing.
                Assert.Equal(new[] { "Title", "Some bold and more text", "  •  item", "  3. third", "  │  quoted", "# literal", "Part" }, box.Lines.Where(l => l.Length > 0).ToArray());
                box.Select(0, 5);
                // A level-one heading is 19 point in AccentColor.
                Assert.Equal(19F, box.SelectionFont.Size);
                Assert.Equal(view.AccentColor.ToArgb(), box.SelectionColor.ToArgb());
                // Each bold span lands on its own words once the asterisks are gone.
                box.Select(box.Text.IndexOf("bold"), 4);
                Assert.True(box.SelectionFont.Bold);
                box.Select(box.Text.IndexOf("more"), 4);
                Assert.True(box.SelectionFont.Bold);
                box.Select(box.Text.IndexOf("text"), 4);
                Assert.False(box.SelectionFont.Bold);
                // Inside a fence the text stays literal, in the accent-coloured code style.
                box.Select(box.Text.IndexOf("# literal"), 9);
                Assert.Equal(ZenTheme.Accent.ToArgb(), box.SelectionColor.ToArgb());

                view.Clear();
                // Trim allows for whitespace that Clear may leave behind.
                Assert.Equal("", box.Text.Trim());
            }
        }
    }
}
