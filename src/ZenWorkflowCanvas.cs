using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DralaRia.Core
{
    public sealed class ZenWorkflowNode {
        public string Id { get;internal set; } public string Title { get;set; } public string Subtitle { get;set; } public Point Location { get;set; } public Color Color { get;set; }
        /// <summary>
        /// Connections refer to nodes by this Id, not by reference. The "N" format gives 32 hex
        /// digits without hyphens.
        /// </summary>
        public ZenWorkflowNode(string title, Point location, Color color) { Id=Guid.NewGuid().ToString("N");Title=title;Subtitle=string.Empty;Location=location;Color=color; }
    }
    /// <summary>
    /// Internal setters mean only this assembly builds connections, through Connect.
    /// </summary>
    public sealed class ZenWorkflowConnection { public string FromId { get;internal set; } public string ToId { get;internal set; } }
    public sealed class ZenWorkflowNodeEventArgs:EventArgs { public ZenWorkflowNode Node{get;private set;} public ZenWorkflowNodeEventArgs(ZenWorkflowNode node){Node=node;} }
    [System.ComponentModel.Category("DralaRia Modern Components"), System.ComponentModel.Description("Intercative canvas to prototype.")]
    public class ZenWorkflowCanvas:Control {
        private readonly List<ZenWorkflowNode> nodes=new List<ZenWorkflowNode>(); private readonly List<ZenWorkflowConnection> links=new List<ZenWorkflowConnection>();
        /// <summary>
        /// The exposed lists are read-only wrappers. Changes go through AddNode, Connect,
        /// RemoveNode and ClearWorkflow so the canvas repaints.
        /// </summary>
        private ZenWorkflowNode dragging; private Point dragOffset; private int nodeWidth=170,nodeHeight=66; private Color linkColor=ZenTheme.Accent; [System.ComponentModel.Browsable(false)] public IList<ZenWorkflowNode> Nodes {get{return nodes.AsReadOnly();}} [System.ComponentModel.Browsable(false)] public IList<ZenWorkflowConnection> Connections {get{return links.AsReadOnly();}} [System.ComponentModel.Category("DralaRia Appearance")] public Color LinkColor {get{return linkColor;}set{linkColor=value;Invalidate();}} public event EventHandler<ZenWorkflowNodeEventArgs> NodeSelected;
        public ZenWorkflowCanvas(){Size=new Size(720,420);BackColor=Color.FromArgb(13,17,30);ForeColor=ZenTheme.Foreground;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.ResizeRedraw|ControlStyles.Selectable,true);Cursor=Cursors.Hand;TabStop=true;}
        public ZenWorkflowNode AddNode(string title,int x,int y){return AddNode(title,string.Empty,new Point(x,y),ZenTheme.Primary);}
        public ZenWorkflowNode AddNode(string title,string subtitle,Point location,Color color){ZenWorkflowNode n=new ZenWorkflowNode(title??string.Empty,location,color);n.Subtitle=subtitle??string.Empty;nodes.Add(n);Invalidate();return n;}
        /// <summary>
        /// Links are directed, so A→B and B→A can both exist, but an identical pair is added only
        /// once.
        /// </summary>
        public void Connect(ZenWorkflowNode from,ZenWorkflowNode to){if(from==null||to==null||ReferenceEquals(from,to))throw new ArgumentException("Select two different nodes.");if(!nodes.Contains(from)||!nodes.Contains(to))throw new ArgumentException("The nodes must belong to this canvas.");if(!links.Exists(x=>x.FromId==from.Id&&x.ToId==to.Id))links.Add(new ZenWorkflowConnection{FromId=from.Id,ToId=to.Id});Invalidate();}
        /// <summary>
        /// Links touching the node are removed as well, so no connection points at a missing Id.
        /// </summary>
        public void RemoveNode(ZenWorkflowNode node){if(node==null)return;nodes.Remove(node);links.RemoveAll(x=>x.FromId==node.Id||x.ToId==node.Id);Invalidate();}
        public void ClearWorkflow(){nodes.Clear();links.Clear();Invalidate();}
        /// <summary>
        /// Focus is taken on any press. Only the left button starts a drag, and NodeSelected fires
        /// on every press on a node.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);Focus();if(e.Button!=MouseButtons.Left)return;ZenWorkflowNode n=Hit(e.Location);if(n!=null){dragging=n;dragOffset=new Point(e.X-n.Location.X,e.Y-n.Location.Y);EventHandler<ZenWorkflowNodeEventArgs> h=NodeSelected;if(h!=null)h(this,new ZenWorkflowNodeEventArgs(n));}}
        /// <summary>
        /// Clamped at zero so a node can't be dragged past the top or left edge.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e){base.OnMouseMove(e);if(dragging!=null){dragging.Location=new Point(Math.Max(0,e.X-dragOffset.X),Math.Max(0,e.Y-dragOffset.Y));Invalidate();}}
        protected override void OnMouseUp(MouseEventArgs e){base.OnMouseUp(e);dragging=null;}
        /// <summary>
        /// Searched from the end because later nodes are painted on top. A click hits the visible
        /// node.
        /// </summary>
        private ZenWorkflowNode Hit(Point p){for(int i=nodes.Count-1;i>=0;i--){Rectangle r=new Rectangle(nodes[i].Location,new Size(nodeWidth,nodeHeight));if(r.Contains(p))return nodes[i];}return null;}
        protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);Graphics g=e.Graphics;g.SmoothingMode=SmoothingMode.AntiAlias;g.Clear(BackColor);using(Pen grid=new Pen(Color.FromArgb(22,120,140,170))){for(int x=0;x<Width;x+=24)g.DrawLine(grid,x,0,x,Height);for(int y=0;y<Height;y+=24)g.DrawLine(grid,0,y,Width,y);}
            // Links run from the source's right-edge middle to the target's left-edge middle. They
            // are drawn before the nodes so the boxes cover their ends.
            foreach(ZenWorkflowConnection c in links){ZenWorkflowNode a=nodes.Find(n=>n.Id==c.FromId);ZenWorkflowNode b=nodes.Find(n=>n.Id==c.ToId);if(a!=null&&b!=null){Point p1=new Point(a.Location.X+nodeWidth,a.Location.Y+nodeHeight/2);Point p2=new Point(b.Location.X,b.Location.Y+nodeHeight/2);DrawConnection(g,p1,p2);}}
            foreach(ZenWorkflowNode n in nodes)DrawNode(g,n);}
        /// <summary>
        /// The control points push the curve horizontally by at least 35 pixels. For example, ends
        /// at x 100 and 400 give an offset of 150.
        /// </summary>
        private void DrawConnection(Graphics g,Point a,Point b){int offset=Math.Max(35,Math.Abs(b.X-a.X)/2);Point c=new Point(a.X+offset,a.Y);Point d=new Point(b.X-offset,b.Y);using(Pen pen=new Pen(linkColor,2f)){pen.EndCap=LineCap.ArrowAnchor;g.DrawBezier(pen,a,c,d,b);}}
        private void DrawNode(Graphics g,ZenWorkflowNode n){Rectangle r=new Rectangle(n.Location,new Size(nodeWidth,nodeHeight));using(GraphicsPath path=ZenButtonBase.RoundPath(r,10)){using(SolidBrush b=new SolidBrush(ZenTheme.SurfaceRaised))g.FillPath(b,path);using(Pen p=new Pen(n.Color,2f))g.DrawPath(p,path);using(SolidBrush accent=new SolidBrush(n.Color))g.FillEllipse(accent,r.X+12,r.Y+16,9,9);using(Font bold=new Font("Segoe UI Semibold",9f))using(Font regular=new Font("Segoe UI",8f)){TextRenderer.DrawText(g,n.Title,bold,new Rectangle(r.X+28,r.Y+9,r.Width-38,23),ZenTheme.Foreground,TextFormatFlags.EndEllipsis|TextFormatFlags.VerticalCenter);TextRenderer.DrawText(g,n.Subtitle,regular,new Rectangle(r.X+28,r.Y+33,r.Width-38,20),ZenTheme.Muted,TextFormatFlags.EndEllipsis|TextFormatFlags.VerticalCenter);}}}
    }
    public enum ZenBadgeStyle { Primary, Success, Warning, Danger, Neutral }
    public enum ZenChartType{Line,Spline,Column,Bar,Area,Pie,Doughnut,StackedColumn}
    public enum ZenLogLevel{Trace,Information,Success,Warning,Error}
    public enum ZenNotificationType{Information,Success,Warning,Error}
    public enum ZenPomodoroPhase{Work,ShortBreak,LongBreak}
}
