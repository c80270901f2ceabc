/*
 * Keeps a list of timestamped, leveled log entries and mirrors it into a read-only RichTextBox,
 * colouring the time, the level tag and the message separately. Write adds an entry, drops the
 * oldest entries past MaxEntries, shows the new one if it matches the filter box, then raises
 * EntryAdded. Changing the filter, MaxEntries or ShowTimestamp rebuilds the whole view from the
 * list through Render. Clear empties both the list and the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    public sealed class ZenLogEntry : EventArgs
    {
        public DateTime Timestamp { get; private set; }
        public ZenLogLevel Level { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// The timestamp is taken here, and Write builds the entry only on the UI thread, so it
        /// records when the UI thread handled the call.
        /// </summary>
        internal ZenLogEntry(ZenLogLevel level,string message){Timestamp=DateTime.Now;Level=level;Message=message;}
    }

    [Category("DralaRia Modern Components"), Description("Application console with color-coded logs, search funcionality, and a configurable history limit..")]
    public class ZenLogConsole : UserControl
    {
        private readonly List<ZenLogEntry> entries = new List<ZenLogEntry>();
        private readonly TextBox filter;
        private readonly RichTextBox output;
        private int maxEntries = 3000;
        private bool autoScroll = true;
        private bool showTimestamp = true;

        [Category("DralaRia Logs"), DefaultValue(3000)]
        public int MaxEntries { get => maxEntries; set { maxEntries=Math.Max(10,value); Trim(); Render(); } }
        [Category("DralaRia Logs"), DefaultValue(true)]
        public bool AutoScroll { get => autoScroll; set => autoScroll=value; }
        [Category("DralaRia Logs"), DefaultValue(true)]
        public bool ShowTimestamp { get => showTimestamp; set { showTimestamp=value; Render(); } }
        [Browsable(false)]
        public IList<ZenLogEntry> Entries => entries.AsReadOnly();

        public event EventHandler<ZenLogEntry> EntryAdded;

        public ZenLogConsole()
        {
            Size=new Size(640,320);
            BackColor=ZenTheme.Background;
            Panel toolbar=new Panel{Dock=DockStyle.Top,Height=36,BackColor=ZenTheme.Surface,Padding=new Padding(7,5,7,4)};
            filter=new TextBox{Dock=DockStyle.Fill,BorderStyle=BorderStyle.FixedSingle,BackColor=ZenTheme.SurfaceRaised,ForeColor=ZenTheme.Foreground,Font=ZenTheme.DefaultFont};
            filter.TextChanged+=(s,e)=>Render();
            Button clear=new Button{Dock=DockStyle.Right,Width=65,Text="Clear",FlatStyle=FlatStyle.Flat,BackColor=ZenTheme.SurfaceRaised,ForeColor=ZenTheme.Foreground};
            clear.Click+=(s,e)=>Clear();
            toolbar.Controls.Add(filter);
            toolbar.Controls.Add(clear);
            output=new RichTextBox{Dock=DockStyle.Fill,ReadOnly=true,BorderStyle=BorderStyle.None,BackColor=Color.FromArgb(12,16,27),ForeColor=ZenTheme.Foreground,Font=new Font("Consolas",9F),DetectUrls=false,WordWrap=false};
            Controls.Add(output);
            Controls.Add(toolbar);
        }

        public void Write(string message)=>Write(ZenLogLevel.Information,message);
        public void Write(ZenLogLevel level,string message)
        {
            // Calls from other threads are posted to the UI thread and return at once, before the
            // entry exists.
            if(InvokeRequired) { BeginInvoke(new Action<ZenLogLevel,string>(Write),level,message); return; }
            ZenLogEntry entry=new ZenLogEntry(level,message??string.Empty);
            entries.Add(entry); Trim();
            // This is the same case-insensitive substring test that Render uses. An empty filter
            // matches every entry.
            if(string.IsNullOrEmpty(filter.Text) || entry.Message.IndexOf(filter.Text,StringComparison.OrdinalIgnoreCase)>=0) Append(entry);
            EntryAdded?.Invoke(this,entry);
        }

        public void Clear(){entries.Clear();output.Clear();}
        /// <summary>
        /// Removes entries from the front: with a limit of 3000 and 3001 entries, only entry 0
        /// goes. Only the list changes here; text already shown stays until the next Render.
        /// </summary>
        private void Trim(){if(entries.Count>maxEntries) entries.RemoveRange(0,entries.Count-maxEntries);}
        private void Render()
        {
            if(output==null) return;
            output.SuspendLayout();output.Clear();
            foreach(ZenLogEntry e in entries)
                if(string.IsNullOrEmpty(filter.Text) || e.Message.IndexOf(filter.Text,StringComparison.OrdinalIgnoreCase)>=0) Append(e);
            output.ResumeLayout();
        }
        private void Append(ZenLogEntry e)
        {
            // Checked before appending: the view follows new text only if the caret is within two
            // characters of the end, so a reader who moved up is not pulled down.
            bool bottom=output.SelectionStart>=output.TextLength-2; 
            Color levelColor=e.Level==ZenLogLevel.Error?ZenTheme.Danger:e.Level==ZenLogLevel.Warning?Color.FromArgb(255,190,70):e.Level==ZenLogLevel.Success?ZenTheme.Accent:e.Level==ZenLogLevel.Trace?ZenTheme.Muted:ZenTheme.Foreground;
            // Collapsing the selection at the end makes each SelectionColor below apply to the
            // text appended next.
            output.SelectionStart=output.TextLength;output.SelectionLength=0;
            output.SelectionColor=ZenTheme.Muted;
            if(showTimestamp) output.AppendText("["+e.Timestamp.ToString("HH:mm:ss.fff")+"] ");
            output.SelectionColor=levelColor;
            output.AppendText("["+e.Level.ToString().ToUpperInvariant()+"] ");
            output.SelectionColor=ZenTheme.Foreground;
            output.AppendText(e.Message+Environment.NewLine);
            if(autoScroll && bottom){output.SelectionStart=output.TextLength;output.ScrollToCaret();}
        }
    }
}
