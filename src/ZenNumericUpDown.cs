/*
 * Gives a NumericUpDown the shared ZenTheme colours and font, a single border, and a default
 * 120-by-28 size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [ToolboxBitmap(typeof(NumericUpDown))]
    [System.ComponentModel.Category("DralaRia Modern Controls")]
    public class ZenNumericUpDown : NumericUpDown
    {
        public ZenNumericUpDown()
        {
            this.BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = ZenTheme.Surface;
            this.ForeColor = ZenTheme.Foreground;
            this.Font = ZenTheme.DefaultFont;
            this.Size = new Size(120, 28);
        }
    }
}
