/*
 * Checks how ZenFileDropZone collects files from AddFiles and from a simulated drop.
 * ExtensionFilter entries may be bare, dotted or written as "*.ext", separated by ';' or ',' with
 * spaces, and they match without regard to case. Files that are missing, don't match or are
 * already held are skipped. FilesAdded carries only the files a call actually added.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class FileDropZoneTests
    {
        [Fact]
        public void CollectsDroppedFilesThatMatchTheFilter()
        {
            // The three entries use three different forms, and ".CSV" later passes the ".csv"
            // entry.
            ZenFileDropZone zone = new ZenFileDropZone { ExtensionFilter = "txt; .csv,*.md" };
            using (Host.Show(zone))
            {
                List<string[]> added = new List<string[]>();
                zone.FilesAdded += (s, e) => added.Add(e.Files);
                string text = Host.TempFile(".txt", "a"), csv = Host.TempFile(".CSV", "b"), image = Host.TempFile(".png", "c");
                // The png fails the filter and missing.txt does not exist, so only the .txt file
                // is added.
                zone.AddFiles(new[] { text, image, Path.Combine(Path.GetTempPath(), "missing.txt") });
                // Paths are compared without case, so the upper-case twin is a duplicate.
                string twin = Path.Combine(Path.GetDirectoryName(text), Path.GetFileName(text).ToUpperInvariant());
                File.WriteAllText(twin, "A");
                // The csv and the md are new; the twin and the repeated csv are duplicates, which
                // leaves 2 added and 3 held in total.
                DataObject drop = new DataObject(DataFormats.FileDrop, new[] { csv, twin, Host.TempFile(".md", "d"), csv });
                Host.Raise(zone, "OnDragDrop", new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(3, zone.Files.Count);
                Assert.Equal(new[] { text }, added[0]);
                Assert.Equal(2, added[1].Length);
                // The ListBox shows one row for each held file.
                Assert.Equal(3, Host.Find<ListBox>(zone).Items.Count);

                zone.AddFiles(new[] { csv });
                // A call that adds nothing raises no FilesAdded event.
                Assert.Equal(2, added.Count);
                zone.ClearFiles();
                Assert.Empty(zone.Files);
                Assert.Equal(0, Host.Find<ListBox>(zone).Items.Count);
            }
        }

        [Fact]
        public void FilterPatternsFollowTheirRules()
        {
            ZenFileDropZone zone = new ZenFileDropZone();
            string bare = Host.TempFile("", "x"), archive = Host.TempFile(".tar.gz", "y"), log = Host.TempFile(".log", "z");
            // "*.*" anywhere in the list lets every file through, one without an extension too.
            zone.ExtensionFilter = "txt;*.*";
            zone.AddFiles(new[] { bare, log });
            Assert.Equal(2, zone.Files.Count);
            // Only the last extension is compared.
            zone.ClearFiles();
            zone.ExtensionFilter = "*.tar.gz, gz";
            zone.AddFiles(new[] { archive, bare, log });
            Assert.Equal(new[] { archive }, zone.Files);
            // A blank filter falls back to "*.*".
            zone.ExtensionFilter = " ";
            Assert.Equal("*.*", zone.ExtensionFilter);
        }
    }
}
