/*
 * Gives a MaskedTextBox the shared ZenTheme colours and font with a single border, and makes its
 * Text include the mask's literal characters.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [ToolboxBitmap(typeof(MaskedTextBox))]
    [System.ComponentModel.Category("DralaRia Modern Controls")]
    public class ZenMaskedTextBox : MaskedTextBox
    {
        public ZenMaskedTextBox()
        {
            this.BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = ZenTheme.Surface;
            this.ForeColor = ZenTheme.Foreground;
            this.Font = ZenTheme.DefaultFont;
            TextMaskFormat = MaskFormat.IncludeLiterals;
        }
    }
}
