using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DralaRia.Core{[ToolboxBitmap(typeof(ContextMenuStrip)),Category("DralaRia Modern Controls")]public class ZenContextMenuStrip:ContextMenuStrip{public ZenContextMenuStrip(){Renderer=new ZenMenuRenderer();BackColor=ZenTheme.Surface;ForeColor=ZenTheme.Foreground;Font=ZenTheme.DefaultFont;ShowImageMargin=false;}}}
