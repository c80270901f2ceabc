/*
 * Gives a stock ListBox the shared ZenTheme surface, foreground and font, a single border, and
 * fixed 24-pixel rows. With IntegralHeight off, it keeps whatever height the layout gives it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [ToolboxBitmap(typeof(ListBox))]
    [System.ComponentModel.Category("DralaRia Modern Controls")]
    public class ZenListBox : ListBox
    {
        public ZenListBox()
        {
            BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = ZenTheme.Surface;
            this.ForeColor = ZenTheme.Foreground;
            this.Font = ZenTheme.DefaultFont;
            IntegralHeight = false;
            ItemHeight = 24;
        }
    }
}
