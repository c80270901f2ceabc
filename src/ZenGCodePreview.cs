/*
 * Reads a G-code file and draws its straight moves as a 2D or pseudo-isometric preview, with a
 * slider that hides layers above the chosen one. LoadGCode tracks the absolute X/Y/Z/E state line
 * by line and records a Segment for every G0/G1 that changes X or Y. It then numbers layers by the
 * sorted distinct Z heights and computes the XY bounds that the paint uses to fit the view. The
 * nested Surface reads the owner's segments, bounds, layer and view flags, and writes its pan,
 * zoom and drag fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DralaRia.Core
{
    public sealed class ZenGCodeErrorEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public ZenGCodeErrorEventArgs(string message){Message=message;}
    }

    [Category("DralaRia Modern Components"),
     Description("G-Code 3D Viewer for print.")]
    public class ZenGCodePreview : UserControl
    {
        /// <summary>
        /// One XY move. Z is the height after the move, Extrude is true when E increased, and Layer
        /// is filled in after the whole file has been read.
        /// </summary>
        private sealed class Segment{public double X1,Y1,X2,Y2,Z;public bool Extrude;public int Layer;}
        private sealed class Surface : Control{private readonly ZenGCodePreview owner;public Surface(ZenGCodePreview o){owner=o;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.ResizeRedraw,true);}
            /// <summary>
            /// Panning is stored in screen pixels, and zoom is a multiplier from 0.2 to 10 on top
            /// of the fit scale. Because pan is not scaled, zooming keeps the shifted bounding-box
            /// centre in place rather than the point under the cursor.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);if(e.Button==MouseButtons.Left){owner.dragging=true;owner.last=e.Location;Capture=true;}}protected override void OnMouseUp(MouseEventArgs e){base.OnMouseUp(e);owner.dragging=false;Capture=false;}protected override void OnMouseMove(MouseEventArgs e){base.OnMouseMove(e);if(owner.dragging){owner.panX+=e.X-owner.last.X;owner.panY+=e.Y-owner.last.Y;owner.last=e.Location;Invalidate();}}protected override void OnMouseWheel(MouseEventArgs e){base.OnMouseWheel(e);owner.zoom=Math.Max(.2,Math.Min(10,owner.zoom*(e.Delta>0?1.12:.89)));Invalidate();}
            /// <summary>
            /// The fit scale is the smaller of the two axis ratios, so the whole XY bounding box
            /// fits inside a 35 px margin; Max(.01, …) keeps a file whose moves share one X or Y
            /// from dividing by zero. Grid lines sit every 10 units from world 0 out to ±100.
            /// Segments above the selected layer are hidden, and so are travel moves when
            /// ShowTravel is off. The isometric view maps X and Y to (X − 0.55Y, 0.32(X + Y) + Z),
            /// which is scaled with the same XY fit.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);Graphics g=e.Graphics;g.SmoothingMode=SmoothingMode.AntiAlias;g.Clear(BackColor);if(owner.segments.Count==0){TextRenderer.DrawText(g,"The file paths will be rendered here",Font,ClientRectangle,ZenTheme.Muted,TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter);return;}float pad=35;double sx=(Width-pad*2)/Math.Max(.01,owner.maxX-owner.minX);double sy=(Height-pad*2)/Math.Max(.01,owner.maxY-owner.minY);float scale=(float)Math.Min(sx,sy)*(float)owner.zoom;float ox=Width/2f-(float)((owner.minX+owner.maxX)/2)*scale+owner.panX;float oy=Height/2f+(float)((owner.minY+owner.maxY)/2)*scale+owner.panY;using(Pen grid=new Pen(Color.FromArgb(28,130,145,165))) for(int i=-10;i<=10;i++){float p=i*10*scale;g.DrawLine(grid,ox+p,0,ox+p,Height);g.DrawLine(grid,0,oy+p,Width,oy+p);}using(Pen hot=new Pen(Color.FromArgb(245,ZenTheme.Accent),1.7f),travel=new Pen(Color.FromArgb(80,ZenTheme.Muted),.8f)){travel.DashPattern=new float[]{2,3};foreach(var s in owner.segments){if(s.Layer>owner.layer||(!owner.showTravel&&!s.Extrude))continue;float x1,y1,x2,y2;if(owner.isometric){x1=ox+(float)(s.X1-s.Y1*.55)*scale;y1=oy-(float)((s.X1+s.Y1)*.32+s.Z)*scale;x2=ox+(float)(s.X2-s.Y2*.55)*scale;y2=oy-(float)((s.X2+s.Y2)*.32+s.Z)*scale;}else{x1=ox+(float)s.X1*scale;y1=oy-(float)s.Y1*scale;x2=ox+(float)s.X2*scale;y2=oy-(float)s.Y2*scale;}g.DrawLine(s.Extrude?hot:travel,x1,y1,x2,y2);}}}
        }
        private readonly List<Segment> segments=new List<Segment>(); private readonly TrackBar layerSlider; private readonly Label info; private readonly Surface view;
        /// <summary>
        /// layer is the highest visible layer index, or -1 when nothing is loaded; the min/max
        /// values are the XY bounds of all segment endpoints.
        /// </summary>
        private int layer=-1; private bool showTravel=true, isometric=false; private double zoom=1, minX,maxX,minY,maxY;
        private float panX,panY; private Point last; private bool dragging;
        [Category("DralaRia GCode"),DefaultValue(true)]
        public bool ShowTravel {get{return showTravel;}set{showTravel=value;view.Invalidate();}}
        [Category("DralaRia GCode"),DefaultValue(false)]
        public bool IsometricView {get{return isometric;}set{isometric=value;view.Invalidate();}}
        /// <summary>
        /// The highest layer of any segment, so a file that ends lower, such as after a park
        /// move, still counts its top layers.
        /// </summary>
        [Browsable(false)] public int LayerCount {get{int count=0;foreach(var s in segments)count=Math.Max(count,s.Layer+1);return count;}}
        [Browsable(false)] public int CurrentLayer {get{return layer;}}
        /// <summary>
        /// When nothing subscribes, a load failure is shown in a message box instead.
        /// </summary>
        public event EventHandler<ZenGCodeErrorEventArgs> LoadError;
        public ZenGCodePreview(){
            Size=new Size(760,520);BackColor=ZenTheme.Background;
            Panel bar=new Panel{Dock=DockStyle.Top,Height=43,BackColor=ZenTheme.Surface};Button open=new Button{Dock=DockStyle.Left,Width=105,Text="Open G-code…",FlatStyle=FlatStyle.Flat,BackColor=ZenTheme.SurfaceRaised,ForeColor=ZenTheme.Foreground};
            Button iso=new Button{Dock=DockStyle.Right,Width=105,Text="View XY / iso",FlatStyle=FlatStyle.Flat,BackColor=ZenTheme.SurfaceRaised,ForeColor=ZenTheme.Foreground};
            info=new Label{Dock=DockStyle.Fill,Text="Open .gcode, .gco ou .gc",ForeColor=ZenTheme.Muted,TextAlign=ContentAlignment.MiddleLeft,Padding=new Padding(9,0,0,0)};
            bar.Controls.Add(info);bar.Controls.Add(iso);bar.Controls.Add(open);
            layerSlider=new TrackBar{Dock=DockStyle.Bottom,Height=42,Minimum=0,Maximum=0,TickStyle=TickStyle.None,BackColor=ZenTheme.Surface};
            view=new Surface(this){Dock=DockStyle.Fill,BackColor=Color.FromArgb(12,16,28)};
            Controls.Add(view);Controls.Add(layerSlider);Controls.Add(bar);
            // Moving the slider is the only thing besides loading that changes layer.
            open.Click+=(s,e)=>OpenFile();iso.Click+=(s,e)=>IsometricView=!IsometricView;layerSlider.ValueChanged+=(s,e)=>{layer=layerSlider.Value;UpdateInfo();view.Invalidate();};
        }
        public void LoadGCode(string path)
        {
            try{
                // Positions start at 0 and carry over between lines, so a line that omits an axis
                // keeps its previous value; zs records each Z that is reached, rounded to 3
                // decimals.
                segments.Clear();double x=0,y=0,z=0,e=0;var zs=new HashSet<double>();
                foreach(string raw in File.ReadLines(path)){
                    // Comments after ';' and inside parentheses are removed before matching, and
                    // upper-casing lets lowercase commands match.
                    string line=raw;int semi=line.IndexOf(';');if(semi>=0)line=line.Substring(0,semi);line=Regex.Replace(line,@"\([^)]*\)","").Trim().ToUpperInvariant();
                    // Only lines that begin with a G number of 0 or 1 are used, so G1 and G01 both
                    // count and every other command is skipped.
                    if(line.Length==0)continue;Match gm=Regex.Match(line,@"^G\s*(\d+)");if(!gm.Success)continue;int cmd=int.Parse(gm.Groups[1].Value,CultureInfo.InvariantCulture);if(cmd!=0&&cmd!=1)continue;
                    double nx=x,ny=y,nz=z,ne=e;foreach(Match m in Regex.Matches(line,@"([XYZE])\s*([-+]?(?:\d*\.)?\d+)",RegexOptions.CultureInvariant)){double v=double.Parse(m.Groups[2].Value,CultureInfo.InvariantCulture);switch(m.Groups[1].Value){case"X":nx=v;break;case"Y":ny=v;break;case"Z":nz=v;break;case"E":ne=v;break;}}
                    // A segment is only recorded when X or Y changes, so Z-only lifts and
                    // extrude-only moves add none. Extrusion is judged by E increasing, which
                    // treats E as an absolute value.
                    if(nz!=z)zs.Add(Math.Round(nz,3));bool move=nx!=x||ny!=y;bool ext=ne>e;if(move)segments.Add(new Segment{X1=x,Y1=y,X2=nx,Y2=ny,Z=nz,Extrude=ext});x=nx;y=ny;z=nz;e=ne;
                }
                // The exception is caught below, which clears the preview and reports this
                // message.
                if(segments.Count==0)throw new InvalidDataException("Any move G0/G1 with X/Y was found.");
                // If Z never changed, the final Z becomes the only level, so every segment lands
                // on layer 0.
                var levels=new List<double>(zs);levels.Sort();if(levels.Count==0)levels.Add(z);
                // The 0.002 tolerance absorbs the 3-decimal rounding of the levels. Example:
                // levels [0.2, 0.4, 0.6] put a segment at Z 0.4 on layer 1, and moves made at Z 0
                // before the first listed level find no match and fall back to layer 0.
                for(int i=0;i<segments.Count;i++){int idx=levels.FindIndex(v=>Math.Abs(v-segments[i].Z)<.002);segments[i].Layer=Math.Max(0,idx);}
                minX=double.PositiveInfinity;minY=double.PositiveInfinity;maxX=double.NegativeInfinity;maxY=double.NegativeInfinity;foreach(var s in segments){minX=Math.Min(minX,Math.Min(s.X1,s.X2));maxX=Math.Max(maxX,Math.Max(s.X1,s.X2));minY=Math.Min(minY,Math.Min(s.Y1,s.Y2));maxY=Math.Max(maxY,Math.Max(s.Y1,s.Y2));}
                // The slider starts on the top layer, so the whole print is visible, and the pan
                // and zoom from any earlier file are reset.
                layerSlider.Maximum=Math.Max(0,LayerCount-1);layer=layerSlider.Maximum;layerSlider.Value=layer;zoom=1;panX=panY=0;UpdateInfo();view.Invalidate();
            }catch(Exception ex){segments.Clear();layerSlider.Maximum=0;layer=-1;UpdateInfo();view.Invalidate();var h=LoadError;if(h!=null)h(this,new ZenGCodeErrorEventArgs(ex.Message));else MessageBox.Show(FindForm(),ex.Message,"ZenGCodePreview",MessageBoxButtons.OK,MessageBoxIcon.Warning);}
        }
        /// <summary>
        /// LoadGCode runs only when the user confirms a file.
        /// </summary>
        private void OpenFile(){using(var dialog=new OpenFileDialog{Filter="G-code|*.gcode;*.gco;*.gc|All|*.*",CheckFileExists=true})if(dialog.ShowDialog(FindForm())==DialogResult.OK)LoadGCode(dialog.FileName);}
        /// <summary>
        /// The move count covers only segments up to the current layer, and layer + 1 is shown so
        /// that the first layer reads as 1.
        /// </summary>
        private void UpdateInfo(){if(segments.Count==0){info.Text="Open .gcode, .gco ou .gc";return;}int count=0;foreach(var s in segments)if(s.Layer<=layer)count++;info.Text=string.Format(CultureInfo.InvariantCulture,"Layer {0}/{1}   •   {2:N0} moves   •   X {3:0.0}–{4:0.0} mm   Y {5:0.0}–{6:0.0} mm",layer+1,LayerCount,count,minX,maxX,minY,maxY);}
    }
}
