/*
 * Animates a web of points that drift, pulse, link to near neighbours and move away from the
 * mouse. Base positions come from a random seed built from the control size, so a given size
 * always gives the same layout. They are rebuilt on resize or when NodeCount changes. A 33 ms
 * timer advances the shared phase. OnPaint works out each frame's positions from the base points,
 * the phase and the mouse, then draws links, glows and cores.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Components"), Description("Procedural, animated, and mouse-reactive neural web.")]
    public class ZenNeuralConstellation : Control
    {
        private readonly Timer timer;
        private PointF[] nodes;
        private Point mouse;
        private bool mouseInside;
        private float phase;
        private int nodeCount = 42;
        private Color nodeColor = ZenTheme.Accent;

        [Category("DralaRia Appearance"), DefaultValue(125)]
        public int LinkDistance { get; set; } = 125;

        [Category("DralaRia Animation"), DefaultValue(42)]
        public int NodeCount { get => nodeCount; set { nodeCount = Math.Max(8, Math.Min(100, value)); CreateNodes(); Invalidate(); } }

        [Category("DralaRia Appearance")]
        public Color NodeColor { get => nodeColor; set { nodeColor=value; Invalidate(); } }

        public ZenNeuralConstellation()
        {
            Size=new Size(400,260);
            BackColor=Color.FromArgb(15,19,34);
            SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);
            CreateNodes();
            timer=new Timer{Interval=33};
            timer.Tick+=(s,e)=>{phase+=0.016f;Invalidate();};
            timer.Start();
            Disposed+=(s,e)=>timer.Dispose();
        }

        protected override void OnSizeChanged(EventArgs e){base.OnSizeChanged(e);CreateNodes();}
        protected override void OnVisibleChanged(EventArgs e){base.OnVisibleChanged(e);if(timer==null)return;if(Visible)timer.Start();else timer.Stop();}
        private void CreateNodes()
        {
            if(Width<=0||Height<=0)return;
            Random r=new Random(719+Width*31+Height);
            nodes=new PointF[nodeCount];
            for(int i=0;i<nodes.Length;i++) nodes[i]=new PointF(r.Next(Math.Max(1,Width)),r.Next(Math.Max(1,Height)));
        }
        protected override void OnMouseEnter(EventArgs e){base.OnMouseEnter(e);mouseInside=true;}
        protected override void OnMouseLeave(EventArgs e){base.OnMouseLeave(e);mouseInside=false;Invalidate();}
        protected override void OnMouseMove(MouseEventArgs e){base.OnMouseMove(e);mouse=e.Location;mouseInside=true;Invalidate();}
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); if(nodes==null||nodes.Length==0)return; Graphics g=e.Graphics; g.SmoothingMode=SmoothingMode.AntiAlias; g.Clear(BackColor);
            float[] x=new float[nodes.Length], y=new float[nodes.Length];
            for(int i=0;i<nodes.Length;i++)
            {
                // Each node wobbles within ±8 pixels on x and y. Per-index offsets keep the nodes
                // moving out of step.
                x[i]=nodes[i].X+(float)Math.Sin(phase+i*0.73f)*8F; y[i]=nodes[i].Y+(float)Math.Cos(phase*0.83f+i*0.51f)*8F;
                // Within 105 pixels of the mouse, a node is pushed straight away by 22% of the
                // remaining distance: at d=5 it moves 22 pixels, at d=100 only 1.1. The d>0 test
                // avoids dividing by zero.
                if(mouseInside){float dx=x[i]-mouse.X,dy=y[i]-mouse.Y,d=(float)Math.Sqrt(dx*dx+dy*dy);if(d<105&&d>0){x[i]+=dx/d*(105-d)*0.22f;y[i]+=dy/d*(105-d)*0.22f;}}
            }
            for(int i=0;i<nodes.Length;i++) for(int j=i+1;j<nodes.Length;j++)
            {
                float dx=x[i]-x[j], dy=y[i]-y[j], d=(float)Math.Sqrt(dx*dx+dy*dy);
                // Link opacity fades linearly with distance, from 68 at zero toward 0 at
                // LinkDistance. At 62.5 of the default 125, alpha is 34.
                if(d<LinkDistance){int alpha=(int)(68*(1-d/LinkDistance));using(Pen p=new Pen(Color.FromArgb(Math.Max(0,alpha),nodeColor),1F))g.DrawLine(p,x[i],y[i],x[j],y[j]);}
            }
            // The radius pulses between 1.3 and 3.7. Each node is a faint glow three times its
            // radius under a solid core.
            for(int i=0;i<nodes.Length;i++)
            {float r=2.5F+(float)Math.Sin(phase*2+i)*1.2F;using(SolidBrush glow=new SolidBrush(Color.FromArgb(28,nodeColor)))g.FillEllipse(glow,x[i]-r*3,y[i]-r*3,r*6,r*6);using(SolidBrush b=new SolidBrush(nodeColor))g.FillEllipse(b,x[i]-r,y[i]-r,r*2,r*2);}
        }
    }
}
