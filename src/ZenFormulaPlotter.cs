/*
 * Turns a typed formula in x into a compiled delegate and draws its curve over a pannable,
 * zoomable grid. Plot trims the text box contents and hands them to ExpressionParser, a
 * recursive-descent parser that builds nested lambdas instead of a syntax tree. On a parse failure
 * the delegate is set to null, the status bar shows the message and FormulaError is raised. The
 * nested PlotSurface reads and writes the owner's private view fields directly, so panning and
 * zooming change state that the next paint uses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Components"),
     Description("Math ploter.")]
    public class ZenFormulaPlotter : UserControl
    {
        private readonly TextBox input; private readonly Label status; private readonly PlotSurface surface;
        /// <summary>
        /// centerX and centerY are the world coordinates shown at the middle of the surface, and
        /// scale is the number of pixels per world unit; function stays null while the current text
        /// does not compile.
        /// </summary>
        private Func<double,double> function; private string formula = "sin(x)"; private double centerX, centerY, scale=40; private Color curveColor = ZenTheme.Accent;
        /// <summary>
        /// The setter writes the text box before calling Plot, and Plot reads the formula back from
        /// the box, so the stored value ends up trimmed; a null becomes an empty expression, which
        /// fails to compile and reports an error.
        /// </summary>
        [Category("DralaRia Formula"),DefaultValue("sin(x)")]
        public string Formula { get{return formula;} set{formula=value??"";input.Text=formula;Plot();} }
        [Category("DralaRia Appearance")]
        public Color CurveColor { get{return curveColor;} set{curveColor=value;surface.Invalidate();} }
        public event EventHandler<ZenFormulaErrorEventArgs> FormulaError;
        public ZenFormulaPlotter()
        {
            Size=new Size(640,420); BackColor=ZenTheme.Background;
            Panel header=new Panel{Dock=DockStyle.Top,Height=42,BackColor=ZenTheme.Surface,Padding=new Padding(8,6,8,5)};
            Label lbl=new Label{Dock=DockStyle.Left,Width=30,Text="f(x)=",ForeColor=ZenTheme.Accent,Font=new Font("Segoe UI Semibold",9f),TextAlign=ContentAlignment.MiddleCenter};
            input=new TextBox{Dock=DockStyle.Fill,Text=formula,BackColor=ZenTheme.SurfaceRaised,ForeColor=ZenTheme.Foreground,BorderStyle=BorderStyle.FixedSingle,Font=new Font("Consolas",10f)};
            Button button=new Button{Dock=DockStyle.Right,Width=72,Text="Plotte",FlatStyle=FlatStyle.Flat,BackColor=ZenTheme.Primary,ForeColor=Color.White};
            // Docking is laid out from the last-added control backwards, so the fill-docked box
            // goes in first and gets only the width the button and label leave.
            header.Controls.Add(input); header.Controls.Add(button); header.Controls.Add(lbl);
            status=new Label{Dock=DockStyle.Bottom,Height=22,BackColor=ZenTheme.Surface,ForeColor=ZenTheme.Muted,Font=new Font("Segoe UI",8f),TextAlign=ContentAlignment.MiddleLeft,Padding=new Padding(8,0,0,0)};
            surface=new PlotSurface(this){Dock=DockStyle.Fill,BackColor=Color.FromArgb(12,16,28)};
            // The same docking order applies here: the header and status bar claim their strips
            // before the surface fills the rest.
            Controls.Add(surface); Controls.Add(status); Controls.Add(header);
            button.Click+=(s,e)=>Plot();
            // SuppressKeyPress keeps the Enter key from reaching the single-line box after it has
            // triggered a plot.
            input.KeyDown+=(s,e)=>{if(e.KeyCode==Keys.Return){Plot();e.SuppressKeyPress=true;}};
            // This call must come last because Plot uses input, status and surface, which are only
            // assigned above.
            Plot();
        }
        public void Plot()
        {
            // Any exception from Compile leaves function null, so OnPaint shows the hint text
            // instead of a stale curve; the handler is copied to a local before it is invoked.
            formula=input.Text.Trim(); try{ function=ExpressionParser.Compile(formula); status.Text="f(x) = "+formula+"     •     Scroll: zoom   |   Drag: mover"; surface.Invalidate(); }
            catch(Exception ex){ function=null; status.Text="Invalid Expression: "+ex.Message; var handler=FormulaError; if(handler!=null)handler(this,new ZenFormulaErrorEventArgs(ex.Message)); surface.Invalidate(); }
        }
        /// <summary>
        /// The surface keeps no view state of its own apart from the drag anchor; every coordinate
        /// conversion goes through the owner's centerX, centerY and scale.
        /// </summary>
        private sealed class PlotSurface : Control
        {
            private readonly ZenFormulaPlotter owner; private Point last; private bool drag;
            public PlotSurface(ZenFormulaPlotter o){owner=o;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.ResizeRedraw,true);}
            protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);if(e.Button==MouseButtons.Left){drag=true;last=e.Location;Capture=true;}}
            protected override void OnMouseUp(MouseEventArgs e){base.OnMouseUp(e);drag=false;Capture=false;}
            /// <summary>
            /// Pixel deltas are divided by scale to get world units, and Y is added because screen
            /// Y grows downward; at scale 40, dragging 80 px to the right lowers centerX by 2, so
            /// the curve follows the cursor.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e){base.OnMouseMove(e);if(!drag)return;owner.centerX -= (e.X-last.X)/owner.scale; owner.centerY += (e.Y-last.Y)/owner.scale; last=e.Location; Invalidate();}
            /// <summary>
            /// Each wheel notch multiplies scale by 1.15 or 0.87, kept within 8 to 240 pixels per
            /// unit.
            /// </summary>
            protected override void OnMouseWheel(MouseEventArgs e){base.OnMouseWheel(e);double old=owner.scale; owner.scale=Math.Max(8,Math.Min(240,old*(e.Delta>0?1.15:.87)));
                // The world point under the cursor is computed with the old scale, and the center
                // is then moved so that the same pixel maps to it at the new scale. Example: width
                // 640, cursor x 420, old scale 40 and centerX 0 give worldX 2.5; at scale 46,
                // centerX becomes 2.5 − 100/46 ≈ 0.326.
                double worldX=(e.X-Width/2.0)/old+owner.centerX, worldY=(Height/2.0-e.Y)/old+owner.centerY;
                owner.centerX=worldX-(e.X-Width/2.0)/owner.scale; owner.centerY=worldY-(Height/2.0-e.Y)/owner.scale; Invalidate();}
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e); Graphics g=e.Graphics; g.SmoothingMode=SmoothingMode.AntiAlias; g.Clear(BackColor);
                float originX=Width/2f, originY=Height/2f;
                // A vertical line for world x = k falls at originX + (k − centerX)·scale, so the
                // lines repeat every scale pixels. C# % keeps the sign of its left operand, and
                // the Floor step brings start into [0, scale), so drawing begins at the first line
                // inside the control. Horizontal lines use +centerY because world Y points up.
                using(Pen grid=new Pen(Color.FromArgb(28,140,155,180))){float start=originX+(float)(-owner.centerX*owner.scale%owner.scale); start-=(float)(Math.Floor(start/owner.scale)*owner.scale); for(float x=start;x<Width;x+=(float)owner.scale)g.DrawLine(grid,x,0,x,Height); start=originY+(float)(owner.centerY*owner.scale%owner.scale); start-=(float)(Math.Floor(start/owner.scale)*owner.scale); for(float y=start;y<Height;y+=(float)owner.scale)g.DrawLine(grid,0,y,Width,y);}
                // The axes are the world lines x = 0 and y = 0, drawn only while they lie inside
                // the control.
                using(Pen axis=new Pen(Color.FromArgb(115,ZenTheme.Muted),1.2f)){float x=originX-(float)(owner.centerX*owner.scale);if(x>=0&&x<=Width)g.DrawLine(axis,x,0,x,Height);float y=originY+(float)(owner.centerY*owner.scale);if(y>=0&&y<=Height)g.DrawLine(axis,0,y,Width,y);}
                // The grid and axes are still drawn when there is no valid function; only the
                // curve is replaced by the hint.
                if(owner.function==null){using(Font f=new Font("Segoe UI",10f))TextRenderer.DrawText(g,"Enter with a valid expression. Example: sin(x) + x^2 / 5",f,ClientRectangle,ZenTheme.Muted,TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter|TextFormatFlags.WordBreak);return;}
                // Each pixel column is turned into a world x and evaluated once. NaN or infinite
                // results, points more than 20 control heights away and thrown exceptions all
                // break the line. A jump of 1.5 heights or more between neighbours is left
                // undrawn, but the point still becomes prev, which stops vertical strokes across
                // poles such as those of tan(x).
                using(Pen curve=new Pen(owner.curveColor,2.5f)){curve.LineJoin=LineJoin.Round;PointF prev=PointF.Empty;bool have=false;for(int px=0;px<Width;px++){double x=(px-originX)/owner.scale+owner.centerX;try{double y=owner.function(x);double py=originY-(y-owner.centerY)*owner.scale;if(double.IsNaN(py)||double.IsInfinity(py)||Math.Abs(py)>Height*20){have=false;continue;}PointF p=new PointF(px,(float)py);if(have&&Math.Abs(p.Y-prev.Y)<Height*1.5f)g.DrawLine(curve,prev,p);prev=p;have=true;}catch{have=false;}}}
            }
        }
        /// <summary>
        /// Precedence rises from +/- through * and / and then ^ to unary signs and primaries. Each
        /// level returns a delegate that calls the delegates of its operands.
        /// </summary>
        private sealed class ExpressionParser
        {
            private readonly string text; private int pos; private ExpressionParser(string s){text=s;}
            /// <summary>
            /// After the parse, any character left over is an error, so "2 3" fails with
            /// "unexpected symbol: 3".
            /// </summary>
            public static Func<double,double> Compile(string s){if(string.IsNullOrWhiteSpace(s))throw new FormatException("empty expression");var p=new ExpressionParser(s);var f=p.ParseExpression();p.Skip();if(p.pos<p.text.Length)throw new FormatException("unexpected symbol: "+p.text[p.pos]);return f;}
            /// <summary>
            /// left is copied into a before it is reassigned, so the new lambda wraps the previous
            /// tree rather than itself. The loop makes the operators left-associative: "8-3-2"
            /// builds (8−3)−2 = 3.
            /// </summary>
            private Func<double,double> ParseExpression(){var left=ParseTerm();while(true){Skip();if(Take('+')){var a=left;var b=ParseTerm();left=x=>a(x)+b(x);continue;}if(Take('-')){var a=left;var b=ParseTerm();left=x=>a(x)-b(x);continue;}break;}return left;}
            private Func<double,double> ParseTerm(){var left=ParsePower();while(true){Skip();if(Take('*')){var a=left;var b=ParsePower();left=x=>a(x)*b(x);continue;}if(Take('/')){var a=left;var b=ParsePower();left=x=>a(x)/b(x);continue;}break;}return left;}
            /// <summary>
            /// The exponent is parsed by recursion, so "2^3^2" is 2^(3^2) = 512. The base comes
            /// from ParseUnary, so a leading sign binds tighter than ^ and "-2^2" gives
            /// Math.Pow(-2, 2) = 4.
            /// </summary>
            private Func<double,double> ParsePower(){var b=ParseUnary();Skip();if(Take('^')){var e=ParsePower();return x=>Math.Pow(b(x),e(x));}return b;}
            private Func<double,double> ParseUnary(){Skip();if(Take('+'))return ParseUnary();if(Take('-')){var v=ParseUnary();return x=>-v(x);}return ParsePrimary();}
            /// <summary>
            /// Names are matched case-insensitively. x, pi and e stand alone, while every other
            /// name needs exactly one parenthesized argument. That argument is parsed before the
            /// name is checked against the supported list; log is base 10 and ln is natural.
            /// </summary>
            private Func<double,double> ParsePrimary(){Skip();if(Take('(')){var v=ParseExpression();Skip();if(!Take(')'))throw new FormatException("close the parentheses");return v;}if(pos>=text.Length)throw new FormatException("Incomplete expression");char c=text[pos];if(char.IsDigit(c)||c=='.')return ParseNumber();if(char.IsLetter(c)){string n=ParseName().ToLowerInvariant();if(n=="x")return x=>x;if(n=="pi")return x=>Math.PI;if(n=="e")return x=>Math.E;Skip();if(!Take('('))throw new FormatException("the use of '(' after the "+n+" was expected");var a=ParseExpression();Skip();if(!Take(')'))throw new FormatException("forgot to close the function "+n);switch(n){case"sin":return x=>Math.Sin(a(x));case"cos":return x=>Math.Cos(a(x));case"tan":return x=>Math.Tan(a(x));case"sqrt":return x=>Math.Sqrt(a(x));case"abs":return x=>Math.Abs(a(x));case"log":return x=>Math.Log10(a(x));case"ln":return x=>Math.Log(a(x));case"exp":return x=>Math.Exp(a(x));case"floor":return x=>Math.Floor(a(x));case"ceil":return x=>Math.Ceiling(a(x));}throw new FormatException("function not supported: "+n);}throw new FormatException("invalid token: "+c);}
            /// <summary>
            /// Only digits and dots are consumed, so "1.2.3" fails TryParse, and in "1e3" the e is
            /// left over and rejected by Compile. The invariant culture makes '.' the decimal point
            /// on every system locale.
            /// </summary>
            private Func<double,double> ParseNumber(){int start=pos;while(pos<text.Length&&(char.IsDigit(text[pos])||text[pos]=='.'))pos++;double v;if(!double.TryParse(text.Substring(start,pos-start),NumberStyles.Float,CultureInfo.InvariantCulture,out v))throw new FormatException("invalid number");return x=>v;}
            private string ParseName(){int start=pos;while(pos<text.Length&&char.IsLetter(text[pos]))pos++;return text.Substring(start,pos-start);}
            private void Skip(){while(pos<text.Length&&char.IsWhiteSpace(text[pos]))pos++;}
            private bool Take(char c){if(pos<text.Length&&text[pos]==c){pos++;return true;}return false;}
        }
    }
}
