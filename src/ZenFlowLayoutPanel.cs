/*
 * Flow panel preset to the theme colors with 8-pixel padding; it wraps children onto new rows and
 * scrolls when they overflow.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [ToolboxBitmap(typeof(FlowLayoutPanel))]
    [Category("DralaRia Modern Controls")]
    public class ZenFlowLayoutPanel : FlowLayoutPanel
    {
        public ZenFlowLayoutPanel()
        {
            BackColor = ZenTheme.Background;
            ForeColor = ZenTheme.Foreground;
            Padding = new Padding(8);
            WrapContents = true;
            AutoScroll = true;
        }
    }
}
