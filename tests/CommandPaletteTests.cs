/*
 * Exercises ZenCommandPalette as a user would. Typing in its search box filters and ranks the
 * ListBox. Enter or a double-click runs the selected command, raises CommandExecuted with its name
 * and shortcut, and hides the palette. Escape hides the palette without running anything.
 * RemoveCommand matches names without regard to case and reports whether it removed one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class CommandPaletteTests
    {
        [Fact]
        public void FiltersByTypedTextAndRunsTheChosenCommand()
        {
            ZenCommandPalette palette = new ZenCommandPalette();
            using (Host.Show(palette))
            {
                List<string> ran = new List<string>();
                ZenCommandEventArgs executed = null;
                palette.CommandExecuted += (s, e) => executed = e;
                // This overload takes no shortcut, so its row shows the name alone.
                palette.AddCommand("Close and Reopen", () => ran.Add("reopen"));
                palette.AddCommand("Save File", "Ctrl+S", () => ran.Add("save"));
                palette.AddCommand("Open File", "Ctrl+O", () => ran.Add("open"));
                // A blank name is rejected with ArgumentException.
                Assert.Throws<ArgumentException>(() => palette.AddCommand(" ", () => { }));
                TextBox search = Host.Find<TextBox>(palette);
                ListBox results = Host.Find<ListBox>(palette);

                // A name starting with the text ranks before one holding it later on, whatever the
                // alphabet says.
                search.Text = "OPEN";
                // Matching ignores case, and a row with a shortcut shows it after five spaces of
                // padding.
                Assert.Equal(new[] { "Open File     Ctrl+O", "Close and Reopen" }, results.Items.Cast<string>().ToArray());
                Host.Key(search, Keys.Enter);
                Assert.Equal(new[] { "open" }, ran);
                Assert.Equal("Ctrl+O", executed.Shortcut);
                Assert.False(palette.Visible);

                // Shortcuts match too; a double-click runs the selected row.
                palette.Open();
                Assert.True(palette.Visible);
                // Open lists every command again, so the earlier filter does not carry over.
                Assert.Equal(3, results.Items.Count);
                search.Text = "ctrl+s";
                // Only Save File matches the shortcut text, so the double-click runs it.
                Host.Raise(results, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal("Save File", executed.Name);

                palette.Open();
                Host.Key(search, Keys.Escape);
                Assert.False(palette.Visible);
                // Removal ignores case; a second call finds nothing and returns false.
                Assert.True(palette.RemoveCommand("save file"));
                Assert.False(palette.RemoveCommand("Save File"));
                Assert.Equal(2, results.Items.Count);
                palette.ClearCommands();
                Assert.Equal(0, results.Items.Count);
                // With no commands left, Enter runs nothing and the run list stays as it was.
                Host.Key(search, Keys.Enter);
                Assert.Equal(new[] { "open", "save" }, ran);
            }
        }
    }
}
