using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;


namespace DralaRia.Core
{
    /// <summary>
    /// WAVE PCM/IEEE-FLOAT analyzer with the option to seek by clicking.
    /// </summary>
    [System.ComponentModel.Category("DralaRia Modern Components")]
    [System.ComponentModel.Description("WAV PCM/IEEE-float analyzer with wave form.")]
    public class ZenWaveformAnalyzer : UserControl
    {
        private readonly WaveSurface surface;
        private readonly Label status;
        private readonly Button open;
        private double duration;
        private int sampleRate;
        private int channels;
        private double cursor;
        [System.ComponentModel.Category("DralaRia Audio")]
        public Color WaveColor { get { return waveColor; } set { waveColor = value; surface.Invalidate(); } }
        [System.ComponentModel.Browsable(false)]
        public double DurationSeconds { get { return duration; } }
        [System.ComponentModel.Browsable(false)]
        public int SampleRate { get { return sampleRate; } }
        [System.ComponentModel.Browsable(false)]
        public int Channels { get { return channels; } }
        [System.ComponentModel.Browsable(false)]
        public double PositionSeconds { get { return cursor; } }
        public event EventHandler<ZenWaveSeekEventArgs> SeekRequested;
        public event EventHandler<ZenWaveformErrorEventArgs> LoadError;

        /// <summary>
        /// Parallel per-column peak arrays, always the same length. Empty means nothing is loaded,
        /// and the surface then shows its placeholder text.
        /// </summary>
        private float[] minimum = new float[0];
        private float[] maximum = new float[0];
        private Color waveColor = DralaRia.Core.ZenTheme.Accent;
        public ZenWaveformAnalyzer()
        {
            Size = new Size(720, 250); BackColor = DralaRia.Core.ZenTheme.Background;
            Panel bar = new Panel { Dock = DockStyle.Top, Height = 38, BackColor = DralaRia.Core.ZenTheme.Surface };
            open = new Button { Dock = DockStyle.Left, Width = 108, Text = "Open WAV…", FlatStyle = FlatStyle.Flat, BackColor = DralaRia.Core.ZenTheme.SurfaceRaised, ForeColor = DralaRia.Core.ZenTheme.Foreground };
            status = new Label { Dock = DockStyle.Fill, Text = "Open a WAV PCM file or IEEE-float", ForeColor = DralaRia.Core.ZenTheme.Muted, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10, 0, 0, 0) };
            // Each Fill control is added before its docked sibling so the button and the bar claim
            // their edge first and the fill takes the rest.
            bar.Controls.Add(status); bar.Controls.Add(open); surface = new WaveSurface(this) { Dock = DockStyle.Fill, BackColor = Color.FromArgb(12, 16, 28) };
            Controls.Add(surface); Controls.Add(bar); open.Click += (s, e) => OpenFile();
        }
        public void LoadWave(string path)
        {
            try { ReadWave(path); cursor = 0; status.Text = Path.GetFileName(path) + "   •   " + sampleRate.ToString("N0") + " Hz   •   " + channels + " ch   •   " + TimeSpan.FromSeconds(duration).ToString(@"mm\:ss"); surface.Invalidate(); }
            catch (Exception ex)
            {
                // Clearing the peaks makes the surface fall back to its placeholder, and clearing
                // the duration stops clicks from seeking into the previous file.
                minimum = maximum = new float[0]; duration = cursor = 0; sampleRate = channels = 0;
                status.Text = "Wasn't possible open WAV file"; surface.Invalidate();
                EventHandler<ZenWaveformErrorEventArgs> err = LoadError;
                // Without a LoadError subscriber the message goes to a dialog, so errors are never
                // silent.
                if (err != null) err(this, new ZenWaveformErrorEventArgs(ex.Message)); else MessageBox.Show(FindForm(), ex.Message, "ZenWaveformAnalyzer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        private void OpenFile()
        {
            using (OpenFileDialog d = new OpenFileDialog { Filter = "WAV|*.wav|All|*.*", CheckFileExists = true })
                if (d.ShowDialog(FindForm()) == DialogResult.OK) LoadWave(d.FileName);
        }
        private void ReadWave(string path)
        {
            using (FileStream s = File.OpenRead(path)) using (BinaryReader r = new BinaryReader(s))
            {
                // 44 bytes is the smallest canonical RIFF/WAVE header, so shorter files are
                // rejected before any read.
                if (s.Length < 44 || new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("RIFF file ivalid.");
                r.ReadUInt32(); if (new string(r.ReadChars(4)) != "WAVE") throw new InvalidDataException("This isn't a WAV file.");
                ushort format = 0, bits = 0; int block = 0; long dataStart = -1; uint dataSize = 0;
                // A chunk header needs 8 bytes (id plus size). Trailing bytes shorter than that
                // are ignored.
                while (s.Position + 8 <= s.Length)
                {
                    string id = new string(r.ReadChars(4)); uint size = r.ReadUInt32(); long next = s.Position;
                    // Only the first 16 bytes of fmt are read. The byte-rate field is skipped, and
                    // any extension bytes are passed over by the jump below.
                    if (id == "fmt ") { if (size < 16) throw new InvalidDataException("invalid Chunk fmt."); format = r.ReadUInt16(); channels = r.ReadUInt16(); sampleRate = (int)r.ReadUInt32(); r.ReadUInt32(); block = r.ReadUInt16(); bits = r.ReadUInt16(); }
                    else if (id == "data") { dataStart = next; dataSize = size; }
                    // Chunks are padded to an even length. For example, a 17-byte chunk advances
                    // 18 bytes. A chunk claiming more bytes than the file holds is rejected.
                    long jump = next + size + (size % 2); if (jump > s.Length) throw new InvalidDataException("Chunk WAV corrupted."); s.Position = jump;
                }
                if (dataStart < 0 || channels < 1 || sampleRate < 1 || block < 1) throw new InvalidDataException("This WAV is corrupted.");
                if (format != 1 && format != 3) throw new NotSupportedException("WAV format without support. Use PCM or IEEE-float files.");
                if (format == 3 && bits != 32) throw new NotSupportedException("This viewer accept float IEEE 32-bit.");
                if (format == 1 && bits != 8 && bits != 16 && bits != 24 && bits != 32) throw new NotSupportedException("PCM accepted: 8, 16, 24 or 32 bits.");
                // A trailing partial frame is dropped. For example, 176402 bytes with a 4-byte
                // block gives 44100 frames.
                long frames = dataSize / block; if (frames <= 0) throw new InvalidDataException("WAV whitout example.");
                // At most 8192 columns. Shorter files get one column per frame.
                int cols = (int)Math.Min(8192, frames); minimum = new float[cols]; maximum = new float[cols];
                // Starting min at 1 and max at -1 lets the first sample in a bucket set both.
                for (int i = 0; i < cols; i++) { minimum[i] = 1; maximum[i] = -1; }
                s.Position = dataStart;
                for (long frame = 0; frame < frames; frame++)
                {
                    // Channels are averaged into one mono value and clamped to [-1, 1]. The bucket
                    // is frame*cols/frames in long arithmetic. For example, frame 50000 of 100000
                    // with 8192 columns lands in bucket 4096.
                    double sum = 0; for (int c = 0; c < channels; c++) sum += ReadSample(r, format, bits); float v = (float)Math.Max(-1, Math.Min(1, sum / channels)); int bucket = (int)(frame * cols / frames); if (v < minimum[bucket]) minimum[bucket] = v; if (v > maximum[bucket]) maximum[bucket] = v;
                }
                duration = (double)frames / sampleRate;
            }
        }
        /// <summary>
        /// Returns one sample scaled to roughly [-1, 1), reading exactly as many bytes as the
        /// sample size.
        /// </summary>
        private static double ReadSample(BinaryReader r, ushort format, ushort bits)
        {
            if (format == 3) return r.ReadSingle();
            // 8-bit PCM is unsigned around 128, so byte 0 gives -1.0. For 24-bit, bit 23 set means
            // negative, and the upper byte is filled to sign-extend. For example, FF FF FF becomes
            // -1/8388608.
            switch (bits) { case 8: return (r.ReadByte() - 128) / 128.0; case 16: return r.ReadInt16() / 32768.0; case 24: { int a = r.ReadByte(), b = r.ReadByte(), c = r.ReadByte(); int v = a | (b << 8) | (c << 16); if ((v & 0x800000) != 0) v |= unchecked((int)0xFF000000); return v / 8388608.0; } default: return r.ReadInt32() / 2147483648.0; }
        }
        /// <summary>
        /// Paints from the owner's private peak arrays and cursor. Clicking maps the x position to
        /// seconds.
        /// </summary>
        private sealed class WaveSurface : Control
        {
            private readonly ZenWaveformAnalyzer owner;
            public WaveSurface(ZenWaveformAnalyzer o) { owner = o; SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); }
            /// <summary>
            /// Ignored until a file with a positive duration is loaded. Math.Max(1, Width) avoids
            /// dividing by zero. For example, a click at X 360 on a 720-pixel surface of a 10 s
            /// file seeks to 5 s.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (owner.duration <= 0) return; owner.cursor = Math.Max(0, Math.Min(owner.duration, (double)e.X / Math.Max(1, Width) * owner.duration)); Invalidate(); EventHandler<ZenWaveSeekEventArgs> h = owner.SeekRequested; if (h != null) h(owner, new ZenWaveSeekEventArgs(owner.cursor)); }
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e); Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias; g.Clear(BackColor);
                if (owner.minimum.Length == 0) { TextRenderer.DrawText(g, "The wave form open here", Font, ClientRectangle, DralaRia.Core.ZenTheme.Muted, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter); return; }
                float middle = Height / 2f; using (Pen grid = new Pen(Color.FromArgb(50, DralaRia.Core.ZenTheme.Muted))) g.DrawLine(grid, 0, middle, Width, middle);
                // long keeps i*Width from overflowing. The 0.46 factor keeps full-scale peaks
                // inside 92% of the height. With Height 200, amplitude 1 reaches y 8.
                using (Pen wave = new Pen(owner.waveColor, 1)) for (int i = 0; i < owner.minimum.Length; i++) { int x = (int)((long)i * Width / owner.minimum.Length); float top = middle - owner.maximum[i] * (Height * .46f), bottom = middle - owner.minimum[i] * (Height * .46f); g.DrawLine(wave, x, top, x, bottom); }
                float px = (float)(owner.cursor / owner.duration * Width); using (Pen cursorPen = new Pen(Color.FromArgb(220, Color.White), 1.5f)) g.DrawLine(cursorPen, px, 0, px, Height);
                // The 50-pixel label is centred on the cursor and clamped so it never starts left
                // of the edge.
                string label = TimeSpan.FromSeconds(owner.cursor).ToString(@"mm\:ss"); using (Font f = new Font("Consolas", 8)) TextRenderer.DrawText(g, label, f, new Rectangle(Math.Max(0, (int)px - 25), 2, 50, 18), Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
    public sealed class MediaPlayerErrorEventArgs : EventArgs { public string Message { get; private set; } public Exception Exception { get; private set; } public MediaPlayerErrorEventArgs(string message, Exception exception) { Message = message; Exception = exception; } }
    public sealed class ZenWaveformErrorEventArgs : EventArgs { public string Message { get; private set; } public ZenWaveformErrorEventArgs(string message) { Message = message; } }
    public sealed class ZenWaveSeekEventArgs : EventArgs { public double PositionSeconds { get; private set; } public ZenWaveSeekEventArgs(double seconds) { PositionSeconds = seconds; } }
}


namespace DralaRia.Core
{
    public sealed class ZenWorkflowNode {
        public string Id { get;internal set; } public string Title { get;set; } public string Subtitle { get;set; } public Point Location { get;set; } public Color Color { get;set; }
        /// <summary>
        /// Connections refer to nodes by this Id, not by reference. The "N" format gives 32 hex
        /// digits without hyphens.
        /// </summary>
        public ZenWorkflowNode(string title, Point location, Color color) { Id=Guid.NewGuid().ToString("N");Title=title;Subtitle=string.Empty;Location=location;Color=color; }
    }
    /// <summary>
    /// Internal setters mean only this assembly builds connections, through Connect.
    /// </summary>
    public sealed class ZenWorkflowConnection { public string FromId { get;internal set; } public string ToId { get;internal set; } }
    public sealed class ZenWorkflowNodeEventArgs:EventArgs { public ZenWorkflowNode Node{get;private set;} public ZenWorkflowNodeEventArgs(ZenWorkflowNode node){Node=node;} }
    [System.ComponentModel.Category("DralaRia Modern Components"), System.ComponentModel.Description("Intercative canvas to prototype.")]
    public class ZenWorkflowCanvas:Control {
        private readonly List<ZenWorkflowNode> nodes=new List<ZenWorkflowNode>(); private readonly List<ZenWorkflowConnection> links=new List<ZenWorkflowConnection>();
        /// <summary>
        /// The exposed lists are read-only wrappers. Changes go through AddNode, Connect,
        /// RemoveNode and ClearWorkflow so the canvas repaints.
        /// </summary>
        private ZenWorkflowNode dragging; private Point dragOffset; private int nodeWidth=170,nodeHeight=66; private Color linkColor=DralaRia.Core.ZenTheme.Accent; [System.ComponentModel.Browsable(false)] public IList<ZenWorkflowNode> Nodes {get{return nodes.AsReadOnly();}} [System.ComponentModel.Browsable(false)] public IList<ZenWorkflowConnection> Connections {get{return links.AsReadOnly();}} [System.ComponentModel.Category("DralaRia Appearance")] public Color LinkColor {get{return linkColor;}set{linkColor=value;Invalidate();}} public event EventHandler<ZenWorkflowNodeEventArgs> NodeSelected;
        public ZenWorkflowCanvas(){Size=new Size(720,420);BackColor=Color.FromArgb(13,17,30);ForeColor=DralaRia.Core.ZenTheme.Foreground;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.ResizeRedraw|ControlStyles.Selectable,true);Cursor=Cursors.Hand;TabStop=true;}
        public ZenWorkflowNode AddNode(string title,int x,int y){return AddNode(title,string.Empty,new Point(x,y),DralaRia.Core.ZenTheme.Primary);}
        public ZenWorkflowNode AddNode(string title,string subtitle,Point location,Color color){ZenWorkflowNode n=new ZenWorkflowNode(title??string.Empty,location,color);n.Subtitle=subtitle??string.Empty;nodes.Add(n);Invalidate();return n;}
        /// <summary>
        /// Links are directed, so A→B and B→A can both exist, but an identical pair is added only
        /// once.
        /// </summary>
        public void Connect(ZenWorkflowNode from,ZenWorkflowNode to){if(from==null||to==null||ReferenceEquals(from,to))throw new ArgumentException("Select two different nodes.");if(!nodes.Contains(from)||!nodes.Contains(to))throw new ArgumentException("The nodes must belong to this canvas.");if(!links.Exists(x=>x.FromId==from.Id&&x.ToId==to.Id))links.Add(new ZenWorkflowConnection{FromId=from.Id,ToId=to.Id});Invalidate();}
        /// <summary>
        /// Links touching the node are removed as well, so no connection points at a missing Id.
        /// </summary>
        public void RemoveNode(ZenWorkflowNode node){if(node==null)return;nodes.Remove(node);links.RemoveAll(x=>x.FromId==node.Id||x.ToId==node.Id);Invalidate();}
        public void ClearWorkflow(){nodes.Clear();links.Clear();Invalidate();}
        /// <summary>
        /// Focus is taken on any press. Only the left button starts a drag, and NodeSelected fires
        /// on every press on a node.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);Focus();if(e.Button!=MouseButtons.Left)return;ZenWorkflowNode n=Hit(e.Location);if(n!=null){dragging=n;dragOffset=new Point(e.X-n.Location.X,e.Y-n.Location.Y);EventHandler<ZenWorkflowNodeEventArgs> h=NodeSelected;if(h!=null)h(this,new ZenWorkflowNodeEventArgs(n));}}
        /// <summary>
        /// Clamped at zero so a node can't be dragged past the top or left edge.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e){base.OnMouseMove(e);if(dragging!=null){dragging.Location=new Point(Math.Max(0,e.X-dragOffset.X),Math.Max(0,e.Y-dragOffset.Y));Invalidate();}}
        protected override void OnMouseUp(MouseEventArgs e){base.OnMouseUp(e);dragging=null;}
        /// <summary>
        /// Searched from the end because later nodes are painted on top. A click hits the visible
        /// node.
        /// </summary>
        private ZenWorkflowNode Hit(Point p){for(int i=nodes.Count-1;i>=0;i--){Rectangle r=new Rectangle(nodes[i].Location,new Size(nodeWidth,nodeHeight));if(r.Contains(p))return nodes[i];}return null;}
        protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);Graphics g=e.Graphics;g.SmoothingMode=SmoothingMode.AntiAlias;g.Clear(BackColor);using(Pen grid=new Pen(Color.FromArgb(22,120,140,170))){for(int x=0;x<Width;x+=24)g.DrawLine(grid,x,0,x,Height);for(int y=0;y<Height;y+=24)g.DrawLine(grid,0,y,Width,y);}
            // Links run from the source's right-edge middle to the target's left-edge middle. They
            // are drawn before the nodes so the boxes cover their ends.
            foreach(ZenWorkflowConnection c in links){ZenWorkflowNode a=nodes.Find(n=>n.Id==c.FromId);ZenWorkflowNode b=nodes.Find(n=>n.Id==c.ToId);if(a!=null&&b!=null){Point p1=new Point(a.Location.X+nodeWidth,a.Location.Y+nodeHeight/2);Point p2=new Point(b.Location.X,b.Location.Y+nodeHeight/2);DrawConnection(g,p1,p2);}}
            foreach(ZenWorkflowNode n in nodes)DrawNode(g,n);}
        /// <summary>
        /// The control points push the curve horizontally by at least 35 pixels. For example, ends
        /// at x 100 and 400 give an offset of 150.
        /// </summary>
        private void DrawConnection(Graphics g,Point a,Point b){int offset=Math.Max(35,Math.Abs(b.X-a.X)/2);Point c=new Point(a.X+offset,a.Y);Point d=new Point(b.X-offset,b.Y);using(Pen pen=new Pen(linkColor,2f)){pen.EndCap=LineCap.ArrowAnchor;g.DrawBezier(pen,a,c,d,b);}}
        private void DrawNode(Graphics g,ZenWorkflowNode n){Rectangle r=new Rectangle(n.Location,new Size(nodeWidth,nodeHeight));using(GraphicsPath path=ZenButtonBase.RoundPath(r,10)){using(SolidBrush b=new SolidBrush(DralaRia.Core.ZenTheme.SurfaceRaised))g.FillPath(b,path);using(Pen p=new Pen(n.Color,2f))g.DrawPath(p,path);using(SolidBrush accent=new SolidBrush(n.Color))g.FillEllipse(accent,r.X+12,r.Y+16,9,9);using(Font bold=new Font("Segoe UI Semibold",9f))using(Font regular=new Font("Segoe UI",8f)){TextRenderer.DrawText(g,n.Title,bold,new Rectangle(r.X+28,r.Y+9,r.Width-38,23),DralaRia.Core.ZenTheme.Foreground,TextFormatFlags.EndEllipsis|TextFormatFlags.VerticalCenter);TextRenderer.DrawText(g,n.Subtitle,regular,new Rectangle(r.X+28,r.Y+33,r.Width-38,20),DralaRia.Core.ZenTheme.Muted,TextFormatFlags.EndEllipsis|TextFormatFlags.VerticalCenter);}}}
    }
    public enum ZenBadgeStyle { Primary, Success, Warning, Danger, Neutral }
    public enum ZenChartType{Line,Spline,Column,Bar,Area,Pie,Doughnut,StackedColumn}
    public enum ZenLogLevel{Trace,Information,Success,Warning,Error}
    public enum ZenNotificationType{Information,Success,Warning,Error}
    public enum ZenPomodoroPhase{Work,ShortBreak,LongBreak}
}
