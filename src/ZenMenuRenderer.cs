/*
 * Paints menus and tool strips in the flat ZenTheme palette. The renderer fills strip and item
 * backgrounds with solid colours and draws each separator as one inset line. The colour table
 * supplies the same surface colours wherever the base professional renderer still draws gradients,
 * margins or borders.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    public class ZenMenuRenderer : ToolStripProfessionalRenderer
    {
        public ZenMenuRenderer() : base(new ZenColorTable()) { }
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using(SolidBrush b=new SolidBrush(ZenTheme.Surface)) e.Graphics.FillRectangle(b,e.AffectedBounds);
        }
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // The rectangle starts at the origin because item backgrounds are drawn relative to
            // the item. Selected items get the raised surface colour.
            Rectangle rect=new Rectangle(Point.Empty,e.Item.Size);
            using(SolidBrush b=new SolidBrush(e.Item.Selected?ZenTheme.SurfaceRaised:ZenTheme.Surface)) e.Graphics.FillRectangle(b,rect);
        }
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // A horizontal line through the vertical middle of the content area, inset 8 pixels at
            // each end.
            int y=e.Item.ContentRectangle.Top+e.Item.ContentRectangle.Height/2;
            using(Pen p=new Pen(ZenTheme.Border)) e.Graphics.DrawLine(p,e.Item.ContentRectangle.Left+8,y,e.Item.ContentRectangle.Right-8,y);
        }
    }

    internal class ZenColorTable : ProfessionalColorTable
    {
        public override Color MenuStripGradientBegin => ZenTheme.Surface;
        public override Color MenuStripGradientEnd => ZenTheme.Surface;
        public override Color ToolStripDropDownBackground => ZenTheme.Surface;
        public override Color ImageMarginGradientBegin => ZenTheme.Surface;
        public override Color ImageMarginGradientMiddle => ZenTheme.Surface;
        public override Color ImageMarginGradientEnd => ZenTheme.Surface;
        public override Color MenuItemSelected => ZenTheme.SurfaceRaised;
        public override Color MenuItemSelectedGradientBegin => ZenTheme.SurfaceRaised;
        public override Color MenuItemSelectedGradientEnd => ZenTheme.SurfaceRaised;
        public override Color MenuBorder => ZenTheme.Border;
        public override Color SeparatorDark => ZenTheme.Border;
    }
}
