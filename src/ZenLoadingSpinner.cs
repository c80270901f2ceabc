/*
 * Draws a loading indicator: a faint full-circle track with a 95-degree arc on top, turned by a
 * WinForms timer. Each tick adds 12 degrees to the shared angle field and invalidates, so OnPaint
 * draws the arc from the latest angle. Speed sets the tick interval. Spinning and visibility
 * changes start or stop that same timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Controls"), Description("Animated circular loading indicator.")]
    public class ZenLoadingSpinner : Control
    {
        private readonly Timer timer;
        private int angle;
        private Color spinnerColor = ZenTheme.Primary;
        private int speed = 35;
        private bool spinning = true;

        [Category("DralaRia Appearance")]
        public Color SpinnerColor { get => spinnerColor; set { spinnerColor = value; Invalidate(); } }

        [Category("DralaRia Animation"), DefaultValue(35)]
        public int Speed { get => speed; set { speed = Math.Max(10, Math.Min(500, value)); timer.Interval = speed; } }

        [Category("DralaRia Animation"), DefaultValue(true)]
        public bool Spinning { get => spinning; set { spinning = value; if(value) timer.Start(); else timer.Stop(); Invalidate(); } }

        public ZenLoadingSpinner()
        {
            Size = new Size(48,48);
            MinimumSize = new Size(16,16);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            timer = new Timer { Interval = speed };
            timer.Tick += (s,e)=>{ angle=(angle+12)%360; Invalidate(); };
            timer.Start();
            Disposed += (s,e)=>timer.Dispose();
        }

        /// <summary>
        /// The timer runs only while the control is both visible and Spinning. The null check
        /// covers a call made before the constructor assigns the timer.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e){ base.OnVisibleChanged(e); if(timer==null) return; if(Visible && spinning) timer.Start(); else timer.Stop(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The inset keeps the arc inside the bounds. At the 48x48 default, stroke is max(3,
            // 48/9=5)=5, so the arc box is 38x38 at (5,5), drawn with pens max(2, 48/10=4)=4 wide.
            int stroke=Math.Max(3,Math.Min(Width,Height)/9);
            Rectangle arc=new Rectangle(stroke,stroke,Math.Max(1,Width-2*stroke),Math.Max(1,Height-2*stroke));
            using(Pen track=new Pen(Color.FromArgb(50,spinnerColor),Math.Max(2,Math.Min(Width,Height)/10))) e.Graphics.DrawArc(track,arc,0,360);
            using(Pen pen=new Pen(spinnerColor,Math.Max(2,Math.Min(Width,Height)/10))) { pen.StartCap=LineCap.Round; pen.EndCap=LineCap.Round; e.Graphics.DrawArc(pen,arc,angle,95); }
        }
    }
}
