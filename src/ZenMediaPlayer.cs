/*
 * Hosts the Windows Media Player ActiveX control inside a themed WinForms user control with open,
 * play, pause, stop, seek and volume controls. The constructor builds the layout and wires the
 * buttons and trackbars to the public methods. A private AxHost subclass supplies the COM player
 * object once its window handle exists. Every player call uses dynamic late binding inside a
 * try/catch, and most failures go to RaiseError, which fires MediaError and shows the message in
 * the title label. A 400 ms timer polls position, duration and play state to move the seek bar,
 * refresh the time label and raise MediaEnded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DralaRia.Core
{
    /// <summary>
    /// Media Player baseado em ActiveX do Windows Media Player, estilizado no tema do DralaRia.
    /// Suporta os formatos que o Windows Media Player já suporta, incluindo MP3.
    /// </summary>
    [ToolboxBitmap(typeof(Panel))]
    [Category("DralaRia Modern Controls")]
    [Description("A Media Player with vibrations chart.")]
    public class ZenMediaPlayer : UserControl
    {
        /// <summary>
        /// Class id passed to the AxHost base constructor in MediaActiveXHost; it selects which
        /// ActiveX control the host creates.
        /// </summary>
        private const string WindowsMediaPlayerClsid = "6BF52A52-394A-11d3-B153-00C04F79FAA6";

        private readonly MediaActiveXHost mediaHost;
        private readonly Panel display;
        private readonly Panel toolbar;
        private readonly Label titleLabel;
        private readonly Label timeLabel;
        private readonly TrackBar seekBar;
        private readonly TrackBar volumeBar;
        private readonly Timer timer;

        /// <summary>
        /// COM object from the host's GetOcx, reached only through dynamic; null until
        /// InitializePlayer succeeds, and reset to null when the host handle is destroyed.
        /// </summary>
        private object player;
        /// <summary>
        /// True from a mouse press until the release on the seek bar; while it is set, the timer
        /// leaves the bar and time label alone, so the thumb does not jump under the mouse.
        /// </summary>
        private bool seeking;
        private bool initialized;
        /// <summary>
        /// Play state from the previous timer tick. The value -1 means none seen yet, so MediaEnded
        /// fires once when the state changes to 8, not on every tick that stays at 8.
        /// </summary>
        private int lastPlayState = -1;
        /// <summary>
        /// Full path of the current file. Empty means nothing is open, which makes Play show the
        /// file dialog and the timer skip polling.
        /// </summary>
        private string mediaFile = string.Empty;

        public event EventHandler MediaOpened;
        public event EventHandler MediaEnded;
        public event EventHandler<MediaPlayerErrorEventArgs> MediaError;

        [Category("DralaRia Media"), Browsable(false)]
        public string FileName
        {
            get { return mediaFile; }
        }

        [Category("DralaRia Media"), DefaultValue(70)]
        public int Volume
        {
            get { return volumeBar.Value; }
            set
            {
                // Clamps to the volume bar's 0–100 range before assigning, so 150 becomes 100 and
                // -5 becomes 0 instead of the TrackBar throwing.
                var normalized = Math.Max(0, Math.Min(100, value));
                volumeBar.Value = normalized;
                SetVolume(normalized);
            }
        }

        [Category("DralaRia Media"), DefaultValue(false)]
        public bool FullScreen
        {
            get
            {
                try
                {
                    // Any failure while reading the COM property reads as false instead of
                    // throwing out of the getter.
                    return player != null && Convert.ToBoolean(((dynamic)player).fullScreen);
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    if (player != null)
                        ((dynamic)player).fullScreen = value;
                }
                catch (Exception ex)
                {
                    RaiseError("Unable to switch to Full Screen.", ex);
                }
            }
        }

        public ZenMediaPlayer()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            BackColor = ZenTheme.Background;
            ForeColor = ZenTheme.Foreground;
            MinimumSize = new Size(360, 250);
            Size = new Size(640, 400);

            display = new Panel { Dock = DockStyle.Fill, BackColor = Color.Black, MinimumSize = new Size(0, 120) };
            // The host fills a black panel, so the area stays black before any video is drawn.
            mediaHost = new MediaActiveXHost(WindowsMediaPlayerClsid) { Dock = DockStyle.Fill, BackColor = Color.Black };
            display.Controls.Add(mediaHost);

            toolbar = new Panel { Dock = DockStyle.Bottom, Height = 112, BackColor = ZenTheme.Surface, Padding = new Padding(10, 6, 10, 5) };

            titleLabel = new Label
            {
                Dock = DockStyle.Top,
                Height = 22,
                Text = "No Media Selected",
                ForeColor = ZenTheme.Muted,
                Font = ZenTheme.DefaultFont,
                AutoEllipsis = true,
                TextAlign = ContentAlignment.MiddleLeft
            };

            timeLabel = new Label
            {
                Dock = DockStyle.Right,
                Width = 98,
                Text = "00:00 / 00:00",
                ForeColor = ZenTheme.Muted,
                Font = new Font("Segoe UI", 8.5F),
                TextAlign = ContentAlignment.MiddleRight
            };

            seekBar = new TrackBar
            {
                Dock = DockStyle.Fill,
                Minimum = 0,
                Maximum = 1000,
                TickStyle = TickStyle.None,
                AutoSize = false,
                Height = 28,
                BackColor = ZenTheme.Surface,
                Enabled = false
            };

            volumeBar = new TrackBar
            {
                Minimum = 0,
                Maximum = 100,
                Value = 70,
                TickStyle = TickStyle.None,
                AutoSize = false,
                Width = 92,
                Height = 28,
                BackColor = ZenTheme.Surface,
                AccessibleName = "Volume"
            };

            var seekRow = new Panel { Dock = DockStyle.Top, Height = 29 };
            seekRow.Controls.Add(seekBar);
            seekRow.Controls.Add(timeLabel);

            var buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                BackColor = ZenTheme.Surface,
                Padding = new Padding(0, 4, 0, 0)
            };

            var openButton = CreateButton("Open", 68);
            var playButton = CreateButton("Play", 100);
            var pauseButton = CreateButton("Pause", 76);
            var stopButton = CreateButton("Stop", 64);
            var volumeLabel = new Label
            {
                Text = "Volume",
                ForeColor = ZenTheme.Muted,
                Font = new Font("Segoe UI", 8F),
                Width = 48,
                Height = 34,
                TextAlign = ContentAlignment.MiddleRight,
                Margin = new Padding(6, 2, 2, 0)
            };

            buttons.Controls.Add(openButton);
            buttons.Controls.Add(playButton);
            buttons.Controls.Add(pauseButton);
            buttons.Controls.Add(stopButton);
            buttons.Controls.Add(volumeLabel);
            buttons.Controls.Add(volumeBar);

            // Docking lays out the last-added control first: titleLabel takes the top edge,
            // seekRow sits below it, and the buttons fill the rest. In seekRow, timeLabel likewise
            // claims the right side before seekBar fills.
            toolbar.Controls.Add(buttons);
            toolbar.Controls.Add(seekRow);
            toolbar.Controls.Add(titleLabel);

            // display is added before toolbar, so the toolbar docks to the bottom first and the
            // display fills the remaining space.
            Controls.Add(display);
            Controls.Add(toolbar);

            openButton.Click += (s, e) => OpenFileDialogAndPlay();
            playButton.Click += (s, e) => Play();
            pauseButton.Click += (s, e) => Pause();
            stopButton.Click += (s, e) => Stop();
            volumeBar.Scroll += (s, e) => SetVolume(volumeBar.Value);
            seekBar.MouseDown += (s, e) => seeking = true;
            // The seek is applied on release, before the flag clears, so the next timer tick reads
            // the new position and not the old one.
            seekBar.MouseUp += (s, e) => { SeekToBarPosition(); seeking = false; };
            seekBar.Scroll += (s, e) => { if (seeking) UpdateTimeLabelFromBar(); };

            timer = new Timer { Interval = 400 };
            timer.Tick += (s, e) => UpdatePlaybackState();

            // A player object exists only while the host has a window handle. Creating the handle
            // initializes the player; destroying it clears the state, so the next HandleCreated or
            // EnsurePlayer call builds a new one.
            mediaHost.HandleCreated += (s, e) => InitializePlayer();
            mediaHost.HandleDestroyed += (s, e) =>
            {
                initialized = false;
                player = null;
            };
            Disposed += (s, e) =>
            {
                timer.Stop();
                timer.Dispose();
            };

            // Started right away; each tick returns at once until the player is initialized and a
            // file is set.
            timer.Start();
        }

        private static ZenButtonBase CreateButton(string text, int width)
        {
            return new ZenButtonBase
            {
                Text = text,
                Width = width,
                Height = 32,
                Margin = new Padding(2, 0, 3, 0),
                CornerRadius = 7,
                Font = new Font("Segoe UI", 8.5F)
            };
        }

        /// <summary>
        /// Abre um arquivo e o reproduz.
        /// </summary>
        public void Open(string path)
        {
            // Bad paths throw to the caller instead of going through MediaError; only player
            // failures after this point are reported as events.
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Enter the file path.", "path");
            if (!File.Exists(path))
                throw new FileNotFoundException("The media file wasn't found.", path);
            if (!EnsurePlayer())
                return;

            try
            {
                // Stored before any player call, so a later host recreation restores this file
                // even if the calls below fail.
                mediaFile = Path.GetFullPath(path);
                titleLabel.Text = Path.GetFileName(mediaFile);
                seekBar.Enabled = true;
                ((dynamic)player).uiMode = "none";
                ((dynamic)player).enableContextMenu = false;
                ((dynamic)player).stretchToFit = true;
                ((dynamic)player).URL = mediaFile;
                // Reset so a new file can raise MediaEnded even when the previous file had already
                // ended.
                lastPlayState = -1;
                ((dynamic)player).controls.play();
                // Reapplies the bar's current volume after playback starts.
                SetVolume(volumeBar.Value);
                RaiseEvent(MediaOpened);
            }
            catch (Exception ex)
            {
                RaiseError("Unable to open this file. Check that Windows Media Player and the necessary codec are available.", ex);
            }
        }

        public void Play()
        {
            // With nothing opened, Play asks for a file; Open then starts playback itself.
            if (string.IsNullOrEmpty(mediaFile))
            {
                OpenFileDialogAndPlay();
                return;
            }
            if (EnsurePlayer()) TryPlayer(() => ((dynamic)player).controls.play());
        }

        public void Pause()
        {
            if (EnsurePlayer()) TryPlayer(() => ((dynamic)player).controls.pause());
        }

        public void Stop()
        {
            if (EnsurePlayer()) TryPlayer(() => ((dynamic)player).controls.stop());
        }

        public void OpenFileDialogAndPlay()
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "Open Media File";
                dialog.Filter = "Media File|*.mp3;*.mp4;*.wma;*.wav;*.m4a;*.wmv;*.avi|Audio MP3|*.mp3|Video MP4|*.mp4|All Files|*.*";
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) Open(dialog.FileName);
            }
        }

        private bool EnsurePlayer()
        {
            // Forces the host window to exist. Its HandleCreated handler normally initializes the
            // player, and the check below covers the case where that did not happen.
            if (!mediaHost.IsHandleCreated)
            {
                try { mediaHost.CreateControl(); }
                catch (Exception ex) { RaiseError("Unable to activate the Windows Media Player ActiveX component.", ex); return false; }
            }
            if (!initialized) InitializePlayer();
            if (initialized && player != null) return true;
            // Reached when the handle is still missing or InitializePlayer failed; in the second
            // case InitializePlayer has already raised its own error, and this message is the one
            // left in the title.
            RaiseError("The Windows Media Player wasn't found in the Windows.", null);
            return false;
        }

        private void InitializePlayer()
        {
            try
            {
                // Without a handle there is nothing to initialize; initialized stays false, and
                // EnsurePlayer reports the failure.
                if (!mediaHost.IsHandleCreated) return;
                player = mediaHost.GetPlayerObject();
                ((dynamic)player).uiMode = "none";
                ((dynamic)player).enableContextMenu = false;
                ((dynamic)player).stretchToFit = true;
                ((dynamic)player).settings.autoStart = false;
                ((dynamic)player).settings.volume = volumeBar.Value;
                // initialized is set before the URL is restored below. autoStart was turned off
                // above, so restoring the URL loads the file without playing it.
                initialized = true;
                // A new player after the host window was recreated gets the open file back.
                if (!string.IsNullOrEmpty(mediaFile)) ((dynamic)player).URL = mediaFile;
                // Shows the restored file name or a placeholder, which overwrites any error text
                // left in the title.
                titleLabel.Text = string.IsNullOrEmpty(mediaFile) ? "Any media selected" : Path.GetFileName(mediaFile);
            }
            catch (Exception ex)
            {
                // Both fields are cleared, so callers that check initialized and player treat the
                // control as having no player.
                initialized = false;
                player = null;
                RaiseError("Failed to start Windows Media Player. Confirm that it's correctly enabled in Windows.", ex);
            }
        }

        private void SetVolume(int value)
        {
            // Before initialization this does nothing; InitializePlayer later copies
            // volumeBar.Value into the player, so the setting is not lost.
            if (initialized && player != null) TryPlayer(() => ((dynamic)player).settings.volume = value);
        }

        private void SeekToBarPosition()
        {
            if (!initialized || player == null) return;
            try
            {
                // Maps the bar linearly onto the media length: a duration of 200 s with Value 250
                // of Maximum 1000 seeks to 50 s. A zero or unknown duration leaves the position
                // unchanged.
                double duration = Convert.ToDouble(((dynamic)player).currentMedia.duration);
                if (duration > 0)
                    ((dynamic)player).controls.currentPosition = duration * seekBar.Value / seekBar.Maximum;
            }
            catch (Exception ex)
            {
                RaiseError("Unable to change the playback position.", ex);
            }
        }

        private void UpdateTimeLabelFromBar()
        {
            try
            {
                // Runs on every scroll event while dragging; any exception is swallowed, and the
                // label keeps its last text.
                double duration = Convert.ToDouble(((dynamic)player).currentMedia.duration);
                double position = duration * seekBar.Value / seekBar.Maximum;
                timeLabel.Text = FormatTime(position) + " / " + FormatTime(duration);
            }
            catch { }
        }

        private void UpdatePlaybackState()
        {
            if (!initialized || player == null || string.IsNullOrEmpty(mediaFile)) return;
            try
            {
                double duration = Convert.ToDouble(((dynamic)player).currentMedia.duration);
                double position = Convert.ToDouble(((dynamic)player).controls.currentPosition);
                if (!seeking)
                {
                    seekBar.Enabled = duration > 0;
                    // Inverse of the seek mapping, clamped to 0–Maximum: position 50 s of 200 s
                    // gives 0.25 × 1000 = 250. A duration of 0 disables the bar and puts it at 0.
                    seekBar.Value = duration > 0 ? Math.Max(0, Math.Min(seekBar.Maximum, (int)(position / duration * seekBar.Maximum))) : 0;
                    timeLabel.Text = FormatTime(position) + " / " + FormatTime(duration);
                }
                int state = Convert.ToInt32(((dynamic)player).playState);
                // MediaEnded fires only when the state changes to 8, so it fires once however many
                // ticks stay in that state.
                if (state == 8 && lastPlayState != 8)
                    RaiseEvent(MediaEnded);
                lastPlayState = state;
            }
            catch { }
        }

        private static string FormatTime(double seconds)
        {
            // NaN, infinite or negative inputs show as 00:00 rather than throwing in
            // TimeSpan.FromSeconds.
            if (double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0)
                seconds = 0;
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            // 125 s formats as "02:05"; 3725 s reaches one hour and adds the hour, giving
            // "1:02:05".
            return time.TotalHours >= 1 ? time.ToString("h\\:mm\\:ss") : time.ToString("mm\\:ss");
        }

        /// <summary>
        /// Wraps a single player call so any exception becomes a MediaError with one generic
        /// message.
        /// </summary>
        private void TryPlayer(Action action)
        {
            try { action(); }
            catch (Exception ex) { RaiseError("The selected action could not be performed.", ex); }
        }

        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot cause a null invocation. The message also replaces the title
        /// text, so the latest error stays visible.
        /// </summary>
        private void RaiseError(string message, Exception exception)
        {
            var handler = MediaError;
            if (handler != null) handler(this, new MediaPlayerErrorEventArgs(message, exception));
            titleLabel.Text = message;
        }

        /// <summary>
        /// Exposes AxHost's protected GetOcx so the control can get the hosted COM object.
        /// </summary>
        private sealed class MediaActiveXHost : AxHost
        {
            public MediaActiveXHost(string clsid) : base(clsid) { }
            public object GetPlayerObject() { return GetOcx(); }
        }
    }
}
