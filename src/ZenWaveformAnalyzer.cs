/*
 * Reads a WAVE file's RIFF chunks, mixes each frame down to one value, and reduces the samples to
 * at most 8192 columns of minimum and maximum peaks, which a nested surface draws with a time
 * cursor. LoadWave calls ReadWave, which fills the shared peak arrays, format fields and duration.
 * If the load fails, LoadWave resets all of them and reports through LoadError, or through a
 * message box when nobody subscribes. Clicking the surface moves the cursor in proportion to the
 * click position and raises SeekRequested.
 */
using System;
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
        /// <summary>
        /// The surface keeps a back-reference to this control and reads its private peaks, cursor
        /// and duration directly.
        /// </summary>
        private readonly WaveSurface surface;
        private readonly Label status;
        private readonly Button open;
        private double duration;
        private int sampleRate;
        private int channels;
        /// <summary>
        /// Position in seconds. OnMouseDown keeps it within 0..duration, and each successful load
        /// resets it to 0.
        /// </summary>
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
        /// Parallel to maximum, with one entry per column. An empty array means nothing is loaded,
        /// and the surface then shows its placeholder.
        /// </summary>
        private float[] minimum = new float[0];
        private float[] maximum = new float[0];
        private Color waveColor = ZenTheme.Accent;
        public ZenWaveformAnalyzer()
        {
            Size = new Size(720, 250); BackColor = ZenTheme.Background;
            Panel bar = new Panel { Dock = DockStyle.Top, Height = 38, BackColor = ZenTheme.Surface };
            open = new Button { Dock = DockStyle.Left, Width = 108, Text = "Open WAV…", FlatStyle = FlatStyle.Flat, BackColor = ZenTheme.SurfaceRaised, ForeColor = ZenTheme.Foreground };
            status = new Label { Dock = DockStyle.Fill, Text = "Open a WAV PCM file or IEEE-float", ForeColor = ZenTheme.Muted, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10, 0, 0, 0) };
            // Docking is laid out from the last-added control first, so the button takes the left
            // edge before the label fills the rest. Likewise the bar takes the top before the
            // surface fills the remaining area.
            bar.Controls.Add(status); bar.Controls.Add(open); surface = new WaveSurface(this) { Dock = DockStyle.Fill, BackColor = Color.FromArgb(12, 16, 28) };
            Controls.Add(surface); Controls.Add(bar); open.Click += (s, e) => OpenFile();
        }
        public void LoadWave(string path)
        {
            // ReadWave throws before the cursor and status change, so they are only updated after
            // a complete parse.
            try { ReadWave(path); cursor = 0; status.Text = Path.GetFileName(path) + "   •   " + sampleRate.ToString("N0") + " Hz   •   " + channels + " ch   •   " + TimeSpan.FromSeconds(duration).ToString(@"mm\:ss"); surface.Invalidate(); }
            catch (Exception ex)
            {
                // Clearing the peaks makes the surface fall back to its placeholder, and clearing
                // the duration stops clicks from seeking into the previous file.
                minimum = maximum = new float[0]; duration = cursor = 0; sampleRate = channels = 0;
                status.Text = "Wasn't possible open WAV file"; surface.Invalidate();
                // Copying the delegate to a local means a handler removed after the null check
                // cannot cause a null call.
                EventHandler<ZenWaveformErrorEventArgs> err = LoadError;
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
                // 44 bytes is the smallest header that holds RIFF, WAVE, a 16-byte fmt chunk and a
                // data chunk header.
                if (s.Length < 44 || new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("RIFF file ivalid.");
                // The RIFF size field is skipped. The chunk walk relies on the real stream length
                // instead.
                r.ReadUInt32(); if (new string(r.ReadChars(4)) != "WAVE") throw new InvalidDataException("This isn't a WAV file.");
                ushort format = 0, bits = 0; int block = 0; long dataStart = -1; uint dataSize = 0;
                // Chunks are walked while a full 8-byte header remains. A repeated fmt or data
                // chunk overwrites the earlier values.
                while (s.Position + 8 <= s.Length)
                {
                    string id = new string(r.ReadChars(4)); uint size = r.ReadUInt32(); long next = s.Position;
                    // Only the first 16 bytes of fmt are read, in this order: format tag,
                    // channels, rate, byte rate (discarded), block align and bits. Any extension
                    // bytes are passed over by the jump below.
                    if (id == "fmt ") { if (size < 16) throw new InvalidDataException("invalid Chunk fmt."); format = r.ReadUInt16(); channels = r.ReadUInt16(); sampleRate = (int)r.ReadUInt32(); r.ReadUInt32(); block = r.ReadUInt16(); bits = r.ReadUInt16(); }
                    else if (id == "data") { dataStart = next; dataSize = size; }
                    // Odd-sized chunks carry one pad byte, so a 17-byte chunk advances 18 bytes. A
                    // chunk claiming to run past the end of the file is rejected.
                    long jump = next + size + (size % 2); if (jump > s.Length) throw new InvalidDataException("Chunk WAV corrupted."); s.Position = jump;
                }
                if (dataStart < 0 || channels < 1 || sampleRate < 1 || block < 1) throw new InvalidDataException("This WAV is corrupted.");
                if (format != 1 && format != 3) throw new NotSupportedException("WAV format without support. Use PCM or IEEE-float files.");
                if (format == 3 && bits != 32) throw new NotSupportedException("This viewer accept float IEEE 32-bit.");
                if (format == 1 && bits != 8 && bits != 16 && bits != 24 && bits != 32) throw new NotSupportedException("PCM accepted: 8, 16, 24 or 32 bits.");
                // A trailing partial frame is dropped. For example, 176400 data bytes with a block
                // of 4 (16-bit stereo) give 44100 frames.
                long frames = dataSize / block; if (frames <= 0) throw new InvalidDataException("WAV whitout example.");
                // Files with fewer than 8192 frames get one column per frame, so every column
                // receives at least one frame.
                int cols = (int)Math.Min(8192, frames); minimum = new float[cols]; maximum = new float[cols];
                // Starting minimum at 1 and maximum at -1 lets the first value in a bucket
                // overwrite both.
                for (int i = 0; i < cols; i++) { minimum[i] = 1; maximum[i] = -1; }
                s.Position = dataStart;
                for (long frame = 0; frame < frames; frame++)
                {
                    // Channel values are averaged and clamped to ±1. The bucket is
                    // frame*cols/frames, so with 100000 frames and 8192 columns, frame 50000 lands
                    // in bucket 4096.
                    double sum = 0; for (int c = 0; c < channels; c++) sum += ReadSample(r, format, bits); float v = (float)Math.Max(-1, Math.Min(1, sum / channels)); int bucket = (int)(frame * cols / frames); if (v < minimum[bucket]) minimum[bucket] = v; if (v > maximum[bucket]) maximum[bucket] = v;
                }
                // For example, 44100 frames at 44100 Hz give 1.0 second.
                duration = (double)frames / sampleRate;
            }
        }
        private static double ReadSample(BinaryReader r, ushort format, ushort bits)
        {
            // Float samples are returned unscaled. Values beyond ±1 are clamped by the caller.
            if (format == 3) return r.ReadSingle();
            // 8-bit samples are unsigned and centred on 128. 24-bit samples are assembled
            // little-endian and sign-extended from bit 23, so bytes FF FF FF give -1, which maps
            // to -1/8388608.
            switch (bits) { case 8: return (r.ReadByte() - 128) / 128.0; case 16: return r.ReadInt16() / 32768.0; case 24: { int a = r.ReadByte(), b = r.ReadByte(), c = r.ReadByte(); int v = a | (b << 8) | (c << 16); if ((v & 0x800000) != 0) v |= unchecked((int)0xFF000000); return v / 8388608.0; } default: return r.ReadInt32() / 2147483648.0; }
        }
        private sealed class WaveSurface : Control
        {
            private readonly ZenWaveformAnalyzer owner;
            /// <summary>
            /// Double buffering avoids flicker, and ResizeRedraw repaints the whole waveform
            /// whenever the size changes.
            /// </summary>
            public WaveSurface(ZenWaveformAnalyzer o) { owner = o; SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); }
            /// <summary>
            /// For example, a click at x=350 on a 700-wide surface with a 10 s file sets the cursor
            /// to 5 s. Math.Max(1, Width) prevents division by zero.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (owner.duration <= 0) return; owner.cursor = Math.Max(0, Math.Min(owner.duration, (double)e.X / Math.Max(1, Width) * owner.duration)); Invalidate(); EventHandler<ZenWaveSeekEventArgs> h = owner.SeekRequested; if (h != null) h(owner, new ZenWaveSeekEventArgs(owner.cursor)); }
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e); Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias; g.Clear(BackColor);
                if (owner.minimum.Length == 0) { TextRenderer.DrawText(g, "The wave form open here", Font, ClientRectangle, ZenTheme.Muted, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter); return; }
                float middle = Height / 2f; using (Pen grid = new Pen(Color.FromArgb(50, ZenTheme.Muted))) g.DrawLine(grid, 0, middle, Width, middle);
                // The long cast keeps i*Width from overflowing. Amplitudes are scaled to 46% of
                // the height, so at height 200 a peak of 1 is drawn at y=8.
                using (Pen wave = new Pen(owner.waveColor, 1)) for (int i = 0; i < owner.minimum.Length; i++) { int x = (int)((long)i * Width / owner.minimum.Length); float top = middle - owner.maximum[i] * (Height * .46f), bottom = middle - owner.minimum[i] * (Height * .46f); g.DrawLine(wave, x, top, x, bottom); }
                // Duration is positive here, because peaks are only non-empty after a successful
                // load, and a failed load clears peaks and duration together.
                float px = (float)(owner.cursor / owner.duration * Width); using (Pen cursorPen = new Pen(Color.FromArgb(220, Color.White), 1.5f)) g.DrawLine(cursorPen, px, 0, px, Height);
                // The 50-pixel label box is centred on the cursor and clamped at the left edge.
                string label = TimeSpan.FromSeconds(owner.cursor).ToString(@"mm\:ss"); using (Font f = new Font("Consolas", 8)) TextRenderer.DrawText(g, label, f, new Rectangle(Math.Max(0, (int)px - 25), 2, 50, 18), Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
    /// <summary>
    /// Carries an error message together with its exception. Both are set only by the constructor.
    /// </summary>
    public sealed class MediaPlayerErrorEventArgs : EventArgs { public string Message { get; private set; } public Exception Exception { get; private set; } public MediaPlayerErrorEventArgs(string message, Exception exception) { Message = message; Exception = exception; } }
    /// <summary>
    /// Payload for LoadError, holding the exception message caught by LoadWave.
    /// </summary>
    public sealed class ZenWaveformErrorEventArgs : EventArgs { public string Message { get; private set; } public ZenWaveformErrorEventArgs(string message) { Message = message; } }
    /// <summary>
    /// Payload for SeekRequested, holding the clicked position in seconds, within 0..duration.
    /// </summary>
    public sealed class ZenWaveSeekEventArgs : EventArgs { public double PositionSeconds { get; private set; } public ZenWaveSeekEventArgs(double seconds) { PositionSeconds = seconds; } }
}
