using System.Drawing;

namespace DralaRia.Core
{
    /// <summary>
    /// The dark palette and font shared by every Zen control. Surface sits one step above
    /// Background, and SurfaceRaised one step above Surface.
    /// </summary>
    public static class ZenTheme
    {
        public static readonly Color Background = Color.FromArgb(17, 21, 36);
        public static readonly Color Surface = Color.FromArgb(24, 30, 48);
        public static readonly Color SurfaceRaised = Color.FromArgb(36, 44, 68);
        public static readonly Color Foreground = Color.FromArgb(228, 233, 245);
        public static readonly Color Muted = Color.FromArgb(138, 148, 174);
        public static readonly Color Accent = Color.FromArgb(64, 214, 160);
        public static readonly Color Primary = Color.FromArgb(124, 92, 255);
        public static readonly Color Border = Color.FromArgb(52, 62, 92);
        public static readonly Color Danger = Color.FromArgb(255, 92, 112);
        public static readonly Font DefaultFont = new Font("Segoe UI", 9F);
    }
}
