/*
 * Checks ZenLogConsole. Write adds an entry, raises EntryAdded and renders it into the RichTextBox
 * as "[LEVEL] message", with a timestamp in front when ShowTimestamp is on. A filter TextBox hides
 * entries whose message lacks the text, MaxEntries keeps only the newest entries, and Clear
 * empties both the list and the output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class LogConsoleTests
    {
        [Fact]
        public void WritesEveryLevelFiltersAndKeepsTheNewestEntries()
        {
            ZenLogConsole log = new ZenLogConsole { ShowTimestamp = false };
            using (Host.Show(log))
            {
                List<ZenLogEntry> added = new List<ZenLogEntry>();
                log.EntryAdded += (s, e) => added.Add(e);
                // Write without a level logs at Information.
                log.Write("started");
                log.Write(ZenLogLevel.Trace, "socket opened");
                log.Write(ZenLogLevel.Warning, "disk low");
                log.Write(ZenLogLevel.Error, "Socket closed");
                Assert.Equal(new[] { ZenLogLevel.Information, ZenLogLevel.Trace, ZenLogLevel.Warning, ZenLogLevel.Error }, added.Select(e => e.Level).ToArray());
                RichTextBox output = Host.Find<RichTextBox>(log);
                Assert.Equal("[INFORMATION] started", output.Lines[0]);
                // Trace entries carry the Muted colour on their level tag.
                output.Select(output.Text.IndexOf("[TRACE]") + 1, 3);
                Assert.Equal(ZenTheme.Muted.ToArgb(), output.SelectionColor.ToArgb());

                // The filter matches the message without case, and new entries obey it too.
                Host.Find<TextBox>(log).Text = "SOCKET";
                log.Write(ZenLogLevel.Success, "unrelated");
                // The Success entry is kept but not shown; blank lines are dropped before
                // comparing.
                Assert.Equal(new[] { "[TRACE] socket opened", "[ERROR] Socket closed" }, output.Lines.Where(l => l.Length > 0));
                Host.Find<TextBox>(log).Text = "";

                log.MaxEntries = 3;
                // MaxEntries has a floor of 10, so 3 is raised to it.
                Assert.Equal(10, log.MaxEntries);
                for (int i = 0; i < 12; i++) log.Write("line " + i);
                Assert.Equal(10, log.Entries.Count);
                Assert.Equal("line 2", log.Entries[0].Message);

                // Changing ShowTimestamp renders the kept entries again, timestamp first.
                log.ShowTimestamp = true;
                Assert.Equal(10, output.Lines.Count(l => l.Length > 0));
                // The timestamp is two-digit hours, minutes and seconds plus three-digit
                // milliseconds, in brackets.
                Assert.Matches(new Regex(@"^\[\d\d:\d\d:\d\d\.\d{3}\] \[INFORMATION\] line 2$"), output.Lines[0]);
                log.Clear();
                Assert.Empty(log.Entries);
                Assert.Equal("", output.Text);
            }
        }
    }
}
