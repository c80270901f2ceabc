/*
 * Checks ZenFormulaPlotter by rendering its plot surface (Controls[0]) and finding the row of
 * CurveColor in one column. At the start the origin is at the centre of the surface, so a value v
 * is expected at row Height/2 - v*40. Also covers wheel zoom, drag panning, operator precedence,
 * the functions, and the exact FormulaError messages.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class FormulaPlotterTests
    {
        /// <summary>
        /// The row where the curve crosses the given column of the plot surface.
        /// </summary>
        private static int CurveRow(ZenFormulaPlotter plotter, int x)
        {
            // NearestRow always returns some row, even when no curve is drawn, so a wrong result
            // shows as a wrong row rather than an error.
            using (Bitmap image = Host.Render(plotter.Controls[0])) return Host.NearestRow(image, x, plotter.CurveColor);
        }

        [Fact]
        public void PlotsTheFormulaAndZoomsAndPans()
        {
            ZenFormulaPlotter plotter = new ZenFormulaPlotter();
            using (Host.Show(plotter))
            {
                Control surface = plotter.Controls[0];
                int cx = surface.Width / 2, cy = surface.Height / 2;
                plotter.Formula = "x";
                // 40 pixels a unit at first; the slanted line is antialiased, so a pixel either way.
                Assert.InRange(CurveRow(plotter, cx + 40), cy - 41, cy - 39);
                Host.Mouse(surface, "OnMouseWheel", cx, cy, MouseButtons.None, 120);
                // One wheel notch (delta 120) at the centre turns 40 pixels a unit into 46, so y =
                // x at +1 is now 46 pixels from centre.
                Assert.InRange(CurveRow(plotter, cx + 46), cy - 47, cy - 45);
                Host.Mouse(surface, "OnMouseDown", 100, 100);
                Host.Mouse(surface, "OnMouseMove", 146, 100);
                Host.Mouse(surface, "OnMouseUp", 146, 100);
                // Dragging 46 pixels right moves the origin one unit right, so the centre column
                // is x = -1 and the curve lies 46 pixels below centre.
                Assert.InRange(CurveRow(plotter, cx), cy + 45, cy + 47);
            }
        }

        /// <summary>
        /// Subtraction groups left: (2-3)-1 = -2. Power groups right: 2^(3^2) = 512, and 512/128 =
        /// 4. Two minus signs cancel. Function names ignore case: 1+1+2+1+1+1+1+0 = 8, and 8/4 = 2.
        /// </summary>
        [Theory]
        [InlineData("2-3-1", -2)]
        [InlineData("1+2*3/3", 3)]
        [InlineData("2^3^2/128", 4)]
        [InlineData("--1", 1)]
        [InlineData("(1+1)*-(0.5)", -1)]
        [InlineData("sqrt(abs(-16))/2", 2)]
        [InlineData("(SIN(pi/2)+ln(e)+log(100)+exp(0)+floor(1.5)+ceil(0.2)+cos(0)+tan(0))/4", 2)]
        public void EvaluatesByPrecedenceAndAssociativity(string formula, int value)
        {
            ZenFormulaPlotter plotter = new ZenFormulaPlotter();
            using (Host.Show(plotter))
            {
                plotter.Formula = formula;
                // These formulas are constant, so column 10 is as good as any.
                Assert.Equal(plotter.Controls[0].Height / 2 - value * 40, CurveRow(plotter, 10));
            }
        }

        [Fact]
        public void BadFormulasRaiseFormulaErrorWithTheirReason()
        {
            ZenFormulaPlotter plotter = new ZenFormulaPlotter();
            string message = null;
            plotter.FormulaError += (s, e) => message = e.Message;
            // Each pair holds a formula and the exact message FormulaError must carry for it.
            string[][] cases =
            {
                new[] { " ", "empty expression" }, new[] { "2 3", "unexpected symbol: 3" }, new[] { "(1", "close the parentheses" },
                new[] { "2*", "Incomplete expression" }, new[] { "sin x", "the use of '(' after the sin was expected" },
                new[] { "sin(x", "forgot to close the function sin" }, new[] { "foo(x)", "function not supported: foo" },
                new[] { "1.2.3", "invalid number" }, new[] { "#", "invalid token: #" },
            };
            foreach (string[] c in cases)
            {
                // Resetting first makes a missing event show up as null rather than as the
                // previous message.
                message = null;
                plotter.Formula = c[0];
                Assert.Equal(c[1], message);
            }
        }
    }
}
