/*
 * Checkbox preset to flat, auto-sized and themed, with the theme primary color filling its box
 * when checked.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Controls"), ToolboxBitmap(typeof(CheckBox))]
    public class ZenCheckBox : CheckBox
    {
        public ZenCheckBox()
        {
            AutoSize = true;
            FlatStyle = FlatStyle.Flat;
            // A fixed RGB background is used here rather than a theme value.
            BackColor = Color.FromArgb(36, 50, 73);
            ForeColor = ZenTheme.Foreground;
            Font = ZenTheme.DefaultFont;
            FlatAppearance.BorderColor = ZenTheme.Border;
            FlatAppearance.CheckedBackColor = ZenTheme.Primary;
        }
    }
}
