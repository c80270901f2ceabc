/*
 * Collects existing files whose extension fits a filter, taken from drops on the control or its
 * prompt label and from a file dialog. Both routes pass paths to AddFiles. AddFiles checks each
 * path with Matches and against the paths already held. It keeps the accepted paths in a private
 * list, each with a display line in the list box, and raises FilesAdded with only the new paths.
 * Patterns reparses the filter string on every check and every time the dialog filter is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DralaRia.Core
{
    /// <summary>
    /// Holds only the paths accepted in one AddFiles call, not the whole list.
    /// </summary>
    public sealed class ZenFilesDroppedEventArgs : EventArgs
    {
        public string[] Files { get; private set; }
        public ZenFilesDroppedEventArgs(string[] files) { Files = files; }
    }

    [Category("DralaRia Modern Component")]
    [Description("File drag-and-drop zone with a list and drop event handlers.")]
    public class ZenFileDropZone : UserControl
    {
        private readonly List<string> files = new List<string>();
        private readonly Label prompt;
        private readonly ListBox list;
        private string filter = "*.*";
        private Color accent = ZenTheme.Primary;

        [Category("DralaRia Files")]
        [DefaultValue("*.*")]
        public string ExtensionFilter { get { return filter; } set { filter = string.IsNullOrWhiteSpace(value) ? "*.*" : value; } }

        [Category("DralaRia Appearance")]
        public Color AccentColor { get { return accent; } set { accent = value; Invalidate(); } }

        [Browsable(false)]
        public IList<string> Files { get { return files.AsReadOnly(); } }

        public event EventHandler<ZenFilesDroppedEventArgs> FilesAdded;

        public ZenFileDropZone()
        {
            Size = new Size(420, 220);
            MinimumSize = new Size(200, 120);
            AllowDrop = true;
            BackColor = ZenTheme.Surface;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            var heading = new Panel { Dock = DockStyle.Top, Height = 70, BackColor = ZenTheme.Surface };
            prompt = new Label { Dock = DockStyle.Fill, Text = "⇩   Drag files here\r\nor click to select", TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Segoe UI Semibold", 10F), ForeColor = ZenTheme.Foreground, Cursor = Cursors.Hand };
            heading.Controls.Add(prompt);
            var actions = new Panel { Dock = DockStyle.Bottom, Height = 34, BackColor = ZenTheme.Surface };
            var addButton = new Button { Dock = DockStyle.Left, Width = 100, Text = "Select…", FlatStyle = FlatStyle.Flat, BackColor = ZenTheme.SurfaceRaised, ForeColor = ZenTheme.Foreground };
            var clearButton = new Button { Dock = DockStyle.Right, Width = 86, Text = "Remove all", FlatStyle = FlatStyle.Flat, BackColor = ZenTheme.SurfaceRaised, ForeColor = ZenTheme.Muted };
            actions.Controls.Add(addButton); actions.Controls.Add(clearButton);
            list = new ListBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, BackColor = ZenTheme.Surface, ForeColor = ZenTheme.Muted, Font = new Font("Segoe UI", 8.5F), IntegralHeight = false };
            // The filled list is added first so the bottom and top panels dock before it takes the
            // remaining space.
            Controls.Add(list); Controls.Add(actions); Controls.Add(heading);

            addButton.Click += delegate { Browse(); };
            clearButton.Click += delegate { ClearFiles(); };
            prompt.Click += delegate { Browse(); };
            DragEnter += OnDragEnter; DragDrop += OnDragDrop;
            list.DragEnter += OnDragEnter; list.DragDrop += OnDragDrop;
            // The label covers the top of the control, so it accepts drops itself and sends them
            // to the same handlers.
            prompt.AllowDrop = true; prompt.DragEnter += OnDragEnter; prompt.DragDrop += OnDragDrop;
        }

        public void AddFiles(IEnumerable<string> paths)
        {
            var added = new List<string>();
            // A null sequence counts as empty. Duplicates are checked without case against the
            // growing list, so a path repeated within one batch is added once. Each accepted path
            // adds one list box line at the same index as its path.
            foreach (var path in paths ?? Enumerable.Empty<string>())
            {
                if (File.Exists(path) && Matches(path) && !files.Contains(path, StringComparer.OrdinalIgnoreCase))
                {
                    files.Add(path); added.Add(path);
                    list.Items.Add(Path.GetFileName(path) + "     •     " + FormatSize(new FileInfo(path).Length));
                }
            }
            // No event is raised when nothing new was accepted.
            if (added.Count > 0) { var handler = FilesAdded; if (handler != null) handler(this, new ZenFilesDroppedEventArgs(added.ToArray())); }
            Invalidate();
        }

        public void ClearFiles() { files.Clear(); list.Items.Clear(); Invalidate(); }

        private void Browse()
        {
            using (var open = new OpenFileDialog { Title = "Choose the files", Multiselect = true, Filter = BuildFilter() })
                if (open.ShowDialog(FindForm()) == DialogResult.OK) AddFiles(open.FileNames);
        }
        private string[] Patterns()
        {
            var result = new List<string>();
            foreach (var part in filter.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var value = part.Trim();
                if (value == "*.*") return new[] { "*.*" };
                // Each entry gets a leading star: txt and .txt both become *.txt, and *.cs stays
                // as it is. A *.* entry anywhere accepts everything.
                if (!value.StartsWith("*")) value = value.StartsWith(".") ? "*" + value : "*." + value.TrimStart('.');
                result.Add(value);
            }
            return result.Count == 0 ? new[] { "*.*" } : result.ToArray();
        }
        private string BuildFilter() { var p = Patterns(); var all = string.Join(";", p); return "Permitted files (" + all + ")|" + all + "|All files|*.*"; }
        private bool Matches(string path)
        {
            string ext = Path.GetExtension(path);
            // Only the final extension is compared, without case, so *.txt accepts notes.TXT.
            foreach (var p in Patterns()) if (p == "*.*" || string.Equals(p, "*" + ext, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        private void OnDragEnter(object sender, DragEventArgs e) { e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None; }
        private void OnDragDrop(object sender, DragEventArgs e) { var dropped = e.Data.GetData(DataFormats.FileDrop) as string[]; if (dropped != null) AddFiles(dropped); }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The 1-pixel offset, with width and height reduced by 3, keeps the 2-pixel dashed
            // line inside the client area.
            using (var pen = new Pen(accent, 2F)) { pen.DashPattern = new float[] { 5F, 4F }; e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3); }
        }
        private static string FormatSize(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double size = bytes; int u = 0;
            // Divides by 1024 until the value is below 1024 or the unit is GB: 1536 bytes gives
            // 1.5 KB, 500 gives 500 B, and larger sizes stay in GB.
            while (size >= 1024 && u < units.Length - 1) { size /= 1024; u++; }
            return size.ToString(u == 0 ? "0" : "0.0") + " " + units[u];
        }
    }
}
