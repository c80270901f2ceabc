/*
 * Draws a ring-shaped progress gauge: a full background track, a foreground arc whose length
 * follows Value from 0 to 100, and optionally the percentage centered as text. Every property
 * setter stores its value and calls Invalidate, and painting reads the fields directly.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Controls"), Description("Circular progress indicator with a percentage in the center.")]
    public class ZenCircularProgress : Control
    {
        private int value;
        [Category("DralaRia Data"), DefaultValue(0)]
        public int Value
        {
            get { return value; }
            set
            {
                // Out-of-range input is clamped, so 150 becomes 100 and -5 becomes 0; an unchanged
                // value skips the repaint.
                int normalized = Math.Max(0, Math.Min(100, value));
                if (this.value == normalized) return;
                this.value = normalized;
                Invalidate();
            }
        }
        [Category("DralaRia Appearance")]
        public Color ProgressColor { get { return progressColor; } set { progressColor = value; Invalidate(); } }
        [Category("DralaRia Appearance")]
        public Color TrackColor { get { return trackColor; } set { trackColor = value; Invalidate(); } }
        [Category("DralaRia Appearance"), DefaultValue(9)]
        public int Thickness { get { return thickness; } set { thickness = Math.Max(1, value); Invalidate(); } }
        [DefaultValue(true)] public bool ShowPercentage { get; set; } = true;

        private Color progressColor = ZenTheme.Accent;
        private Color trackColor = ZenTheme.SurfaceRaised;
        private int thickness = 9;

        public ZenCircularProgress()
        {
            Size = new Size(100, 100);
            MinimumSize = new Size(40, 40);
            Font = new Font("Segoe UI Semibold", 14F);
            ForeColor = ZenTheme.Foreground;
            // Double buffering and ResizeRedraw keep the ring redrawn without flicker when the
            // size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Arcs are drawn on a rectangle inset by the pen thickness plus 2 so the wide pen
            // stays inside the control; at 100x100 with thickness 9 the rectangle is 78x78 at (11,
            // 11).
            int inset = thickness + 2; Rectangle bounds = new Rectangle(inset, inset, Math.Max(1, Width - inset * 2), Math.Max(1, Height - inset * 2));
            using (Pen track = new Pen(trackColor, thickness)) { track.StartCap = LineCap.Round; track.EndCap = LineCap.Round; e.Graphics.DrawArc(track, bounds, -90, 359.9F); }
            // Starts at -90 degrees, the top, and sweeps clockwise by 3.6 degrees per percent, so
            // 25 draws a quarter ring.
            if (value > 0) using (Pen progress = new Pen(progressColor, thickness)) { progress.StartCap = LineCap.Round; progress.EndCap = LineCap.Round; e.Graphics.DrawArc(progress, bounds, -90, Math.Max(0.1F, 360F * value / 100F)); }
            if (ShowPercentage) TextRenderer.DrawText(e.Graphics, value + "%", Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
