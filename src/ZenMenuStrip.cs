/*
 * Gives a MenuStrip the ZenTheme colours and font and hides its grip. Its items and drop-downs
 * paint through ZenMenuRenderer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [ToolboxBitmap(typeof(MenuStrip))]
    [System.ComponentModel.Category("DralaRia Modern Controls")]
    public class ZenMenuStrip : MenuStrip
    {
        public ZenMenuStrip()
        {
            this.Renderer = new ZenMenuRenderer();
            this.BackColor = ZenTheme.Surface;
            this.ForeColor = ZenTheme.Foreground;
            this.Font = ZenTheme.DefaultFont;
            GripStyle = ToolStripGripStyle.Hidden;
        }
    }
}
