/*
 * Animates falling columns of glyphs. The drops array holds one head row per column; a timer moves
 * each head down one to three rows per tick and repaints. Painting draws a fading twelve-glyph
 * trail above each head, picking glyphs at random on every paint. Resizing or changing CellSize
 * rebuilds the drops, and the timer runs only while Running is true and the control is visible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Components"), Description("Sci-fi terminal-style glyph rain with subtle animation.")]
    public class ZenCodeRain : Control
    {
        private readonly Timer timer;
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); ResetDrops(); }
        /// <summary>
        /// The fixed seed makes start positions and movement repeat identically on every run.
        /// </summary>
        private readonly Random random = new Random(1997);
        private const string Glyphs = "01アイウエオカキクケコサシスセソタチツテトナニヌネノ";
        private float[] drops = new float[0];
        private int cell = 18, speed = 45;
        private Color rainColor = Color.FromArgb(42, 211, 190);
        private bool running = true;

        [Category("DralaRia Animation"), DefaultValue(18)]
        public int CellSize { get { return cell; } set { cell = Math.Max(10, Math.Min(36, value)); ResetDrops(); Invalidate(); } }
        [Category("DralaRia Animation"), DefaultValue(45)]
        public int Speed { get { return speed; } set { speed = Math.Max(15, Math.Min(250, value)); timer.Interval = speed; } }
        [Category("DralaRia Appearance")]
        public Color RainColor { get { return rainColor; } set { rainColor = value; Invalidate(); } }
        [Category("DralaRia Animation"), DefaultValue(true)]
        public bool Running { get { return running; } set { running = value; if (value) timer.Start(); else timer.Stop(); } }

        public ZenCodeRain()
        {
            Size = new Size(400, 250);
            BackColor = Color.FromArgb(5, 12, 15);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            ResetDrops();
            timer = new Timer { Interval = speed };
            // Once a head is below the bottom edge, each tick has about a 3% chance to move it 1
            // to 29 rows above the top, giving each column a random pause before it falls again.
            timer.Tick += (s, e) => { for (int i = 0; i < drops.Length; i++) { drops[i] += random.Next(1, 4); if (drops[i] * cell > Height && random.NextDouble() > 0.97) drops[i] = -random.Next(1, 30); } Invalidate(); };
            timer.Start();
            Disposed += (s, e) => timer.Dispose();
        }
        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); if (timer == null) return; if (Visible && running) timer.Start(); else timer.Stop(); }
        /// <summary>
        /// One column per whole cell across the width, at least one; at 400x250 with cell 18 that
        /// gives 22 columns, each starting on a random row from 0 to 12.
        /// </summary>
        private void ResetDrops() { if (cell <= 0) return; int columns = Math.Max(1, Width / cell); drops = new float[columns]; for (int i = 0; i < columns; i++) drops[i] = random.Next(Math.Max(1, Height / cell)); }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); e.Graphics.Clear(BackColor);
            using (Font font = new Font("Consolas", Math.Max(8, cell - 4), FontStyle.Regular))
            {
                for (int column = 0; column < drops.Length; column++)
                {
                    int head = (int)drops[column];
                    for (int i = 0; i < 12; i++)
                    {
                        int row = head - i; if (row < 0) continue;
                        // Alpha drops by 19 per step along the trail, from 230 at the head to 21
                        // at the last glyph; the head itself is then overridden with a fixed
                        // bright color.
                        Color c = Color.FromArgb(Math.Max(12, Math.Min(255, 230 - i * 19)), rainColor);
                        if (i == 0) c = Color.FromArgb(245, 220, 255, 239);
                        string glyph = Glyphs[random.Next(Glyphs.Length)].ToString();
                        using (SolidBrush brush = new SolidBrush(c)) e.Graphics.DrawString(glyph, font, brush, column * cell, row * cell);
                    }
                }
            }
        }
    }
}
