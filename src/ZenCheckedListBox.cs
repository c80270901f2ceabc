/*
 * Checked list box preset with theme colors, no border and 25-pixel items.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Controls"), ToolboxBitmap(typeof(CheckedListBox))]
    public class ZenCheckedListBox : CheckedListBox
    {
        public ZenCheckedListBox()
        {
            BorderStyle = BorderStyle.None;
            BackColor = ZenTheme.Surface;
            ForeColor = ZenTheme.Foreground;
            Font = ZenTheme.DefaultFont;
            // One click toggles an item's check instead of first selecting it.
            CheckOnClick = true;
            IntegralHeight = false;
            ItemHeight = 25;
        }
    }
}
