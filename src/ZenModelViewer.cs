/*
 * Loads a triangle mesh from an OBJ, STL, PLY or OFF file and draws it with a small software
 * renderer on GDI+ inside a WinForms user control. LoadModel passes the path to MeshReader, which
 * picks a parser by extension and fills a Mesh with vertices and index triangles, splitting
 * polygons into fans. The mesh is centred and scaled into a cube of side 2, stored, and the view
 * is reset. The nested Viewport reads the owner's rotation, zoom, wireframe, axes and colour
 * fields directly and keeps its own pan offset; mouse input changes these values and requests a
 * repaint. Each paint rotates, projects, shades and depth-sorts every triangle, then fills them
 * from back to front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [ToolboxBitmap(typeof(Panel))]
    [Category("DralaRia Modern Controls")]
    [Description("3D Models viewer with four extensions support.")]
    public class ZenModelViewer : UserControl
    {
        /// <summary>
        /// Nested control that does all mouse handling and drawing; it reads and writes this
        /// control's private yaw, pitch, zoom and mesh fields directly.
        /// </summary>
        private readonly Viewport viewport;
        private readonly Panel toolbar;
        private readonly FlowLayoutPanel actionBar;
        private readonly Label status;
        private readonly Label help;
        private readonly Button openButton;
        private readonly Button fitButton;
        private readonly Button wireButton;
        private readonly Button resetButton;

        /// <summary>
        /// Null until a load succeeds; while it is null the counts report 0 and the viewport draws
        /// a hint. It is replaced only after a freshly read mesh passes the empty check, so a
        /// failed load keeps the previous model on screen.
        /// </summary>
        private Mesh mesh;
        private string fileName = string.Empty;
        /// <summary>
        /// Rotation angles in radians; these starting values are repeated in ResetView and must
        /// match it.
        /// </summary>
        private float yaw = -0.65f;
        private float pitch = 0.38f;
        /// <summary>
        /// Multiplier on the viewport's base scale; the wheel handler keeps it within [0.08, 30].
        /// </summary>
        private float zoom = 1f;
        private bool wireframe;
        private bool showAxes = true;
        private Color modelColor = Color.FromArgb(95, 156, 255);

        public event EventHandler ModelLoaded;
        /// <summary>
        /// Raised for any failure caught inside LoadModel; when it has at least one handler, no
        /// message box is shown.
        /// </summary>
        public event EventHandler<ModelViewerErrorEventArgs> ModelError;

        public ZenModelViewer()
        {
            BackColor = ZenTheme.Background;
            ForeColor = ZenTheme.Foreground;
            MinimumSize = new Size(300, 240);
            Size = new Size(640, 480);

            // The toolbar holds the action bar, which fills it, and the status label docked along
            // its bottom edge.
            toolbar = new Panel
            {
                Dock = DockStyle.Top,
                Height = 70,
                BackColor = ZenTheme.Surface,
                Padding = new Padding(7, 4, 7, 3)
            };

            actionBar = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoScroll = true,
                BackColor = ZenTheme.Surface,
                Margin = Padding.Empty,
                Padding = new Padding(0)
            };

            openButton = MakeButton("Open Model", 92);
            fitButton = MakeButton("To Frame", 78);
            wireButton = MakeButton("Show Grids", 76);
            resetButton = MakeButton("Reload", 100);

            status = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 22,
                Text = "Open a 3D Model — OBJ, STL, PLY or OFF",
                ForeColor = ZenTheme.Muted,
                Font = new Font("Segoe UI", 8.5f),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true
            };

            // Buttons appear left to right in the order they are added, because the flow direction
            // is LeftToRight and wrapping is off.
            actionBar.Controls.Add(openButton);
            actionBar.Controls.Add(fitButton);
            actionBar.Controls.Add(wireButton);
            actionBar.Controls.Add(resetButton);
            toolbar.Controls.Add(actionBar);
            toolbar.Controls.Add(status);
            viewport = new Viewport(this)
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(14, 18, 31)
            };

            help = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 25,
                BackColor = ZenTheme.Surface,
                ForeColor = ZenTheme.Muted,
                Font = new Font("Segoe UI", 8f),
                Text = "Drag: orbit     •     Scroll: zoom     •     Right-Click: to move",
                TextAlign = ContentAlignment.MiddleCenter
            };

            // WinForms docks the controls added last first, so the toolbar (top) and help (bottom)
            // take their strips before the viewport, which was added first, fills what is left.
            Controls.Add(viewport);
            Controls.Add(help);
            Controls.Add(toolbar);

            openButton.Click += (sender, e) => OpenFileDialogAndLoad();
            fitButton.Click += (sender, e) => FitModel();
            // Goes through the property rather than the field so the button text and the repaint
            // stay in step with the mode.
            wireButton.Click += (sender, e) => Wireframe = !Wireframe;
            resetButton.Click += (sender, e) => ResetView();
        }

        [Browsable(false)]
        public string FileName { get { return fileName; } }

        [Browsable(false)]
        public int VertexCount { get { return mesh == null ? 0 : mesh.Vertices.Count; } }

        [Browsable(false)]
        public int TriangleCount { get { return mesh == null ? 0 : mesh.Triangles.Count; } }

        [Category("DralaRia 3D"), DefaultValue(false)]
        public bool Wireframe
        {
            get { return wireframe; }
            // The label names the mode the next click switches to, so it reads "Solid" while
            // wireframe is on.
            set
            {
                wireframe = value;
                wireButton.Text = value ? "Solid" : "Show Grids";
                viewport.Invalidate();
            }
        }

        [Category("DralaRia 3D"), DefaultValue(true)]
        public bool ShowAxes
        {
            get { return showAxes; }
            set
            {
                showAxes = value;
                viewport.Invalidate();
            }
        }

        [Category("DralaRia 3D")]
        public Color ModelColor
        {
            get { return modelColor; }
            set
            {
                modelColor = value;
                viewport.Invalidate();
            }
        }

        /// <summary>
        /// Argument and missing-file errors are thrown before the try block and reach the caller;
        /// errors from parsing, the empty check or normalizing are caught, shown in the status bar
        /// and reported through ModelError, or through a message box when no handler is attached.
        /// </summary>
        public void LoadModel(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Enter the model path.", "path");
            if (!File.Exists(path))
                throw new FileNotFoundException("The model wasn't found.", path);

            try
            {
                Mesh loaded = MeshReader.Read(path);
                // A file can parse without error yet end here, for example an OBJ with only "v"
                // lines, or faces whose indices all fall outside the vertex list and are dropped
                // by Triangulate.
                if (loaded.Vertices.Count == 0 || loaded.Triangles.Count == 0)
                    throw new InvalidDataException("The file cannot was opened.");
                // Normalizing before storing lets the viewport use one fixed scale for models of
                // any size or position.
                loaded.Normalize();
                mesh = loaded;
                fileName = Path.GetFullPath(path);
                // "N0" uses the current culture's group separator, so 12345 vertices shows as
                // "12,345" in an English locale.
                status.Text = Path.GetFileName(path) + "  •  " + mesh.Vertices.Count.ToString("N0")
                    + " vertices  •  " + mesh.Triangles.Count.ToString("N0") + " triangles";
                // ResetView also invalidates the viewport, so the new mesh is drawn without a
                // separate repaint call.
                ResetView();
                // The delegate is copied to a local before the null check so an unsubscribe
                // between the check and the call cannot leave a null reference.
                EventHandler h = ModelLoaded;
                if (h != null) h(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                status.Text = "The file cannot was opened";
                EventHandler<ModelViewerErrorEventArgs> h = ModelError;
                if (h != null)
                    h(this, new ModelViewerErrorEventArgs("Failed to load the model. Ensure that it has one of the specified extensions and that it isn't corrupted.", ex));
                else
                    MessageBox.Show(FindForm(), "Falha ao carregar o modelo 3D:\r\n" + ex.Message, "ZenModelViewer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Cancelling the dialog does nothing; load errors are handled inside LoadModel, so this
        /// method does not throw for a bad file.
        /// </summary>
        public void OpenFileDialogAndLoad()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Open 3D Model";
                dialog.Filter = "3D Models|*.obj;*.stl;*.ply;*.off|Wavefront OBJ|*.obj|STereoLithography|*.stl|Stanford PLY (ASCII)|*.ply|Object File Format|*.off|All Files|*.*";
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) LoadModel(dialog.FileName);
            }
        }

        /// <summary>
        /// Resets zoom only, leaving rotation and pan as they are. Because the mesh is normalized,
        /// zoom 1 maps a half-extent of 1 to 37% of the viewport's shorter side, so a model about
        /// 385 px tall on screen spans roughly 285 px before perspective.
        /// </summary>
        public void FitModel()
        {
            zoom = 1f;
            viewport.Invalidate();
        }

        /// <summary>
        /// Restores rotation and zoom to the constructor values; the pan offsets are fields of
        /// Viewport and are not touched here.
        /// </summary>
        public void ResetView()
        {
            yaw = -0.65f;
            pitch = 0.38f;
            zoom = 1f;
            viewport.Invalidate();
        }

        private static Button MakeButton(string text, int width)
        {
            return new Button
            {
                Text = text,
                Width = width,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = ZenTheme.SurfaceRaised,
                ForeColor = ZenTheme.Foreground,
                Font = new Font("Segoe UI", 8f),
                Margin = new Padding(2, 0, 3, 0),
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Draws the scene and turns mouse drags and wheel input into changes of the owner's view
        /// fields plus its own pan offset, repainting after each change.
        /// </summary>
        private sealed class Viewport : Control
        {
            private readonly ZenModelViewer owner;
            private Point lastPoint;
            private bool dragging;
            private bool panning;
            private float panX;
            private float panY;

            public Viewport(ZenModelViewer owner)
            {
                this.owner = owner;
                // Double buffering keeps the full clear-and-redraw of every paint from flickering,
                // ResizeRedraw repaints on size changes because all layout depends on ClientSize,
                // and Selectable with TabStop lets the control hold focus.
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                TabStop = true;
                Cursor = Cursors.SizeAll;
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                // A left drag orbits and a right drag pans; other buttons are ignored. Capture
                // keeps move events arriving while the pointer is outside the control.
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    dragging = true;
                    panning = e.Button == MouseButtons.Right;
                    lastPoint = e.Location;
                    Capture = true;
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                // Releasing any button ends the current drag, whichever button started it.
                dragging = false;
                Capture = false;
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (!dragging) return;
                // Deltas are taken from the previous move event rather than from the press point,
                // so lastPoint is updated on every move.
                int dx = e.X - lastPoint.X;
                int dy = e.Y - lastPoint.Y;
                if (panning)
                {
                    // Pan is in pixels and is added unchanged to the centre of both the grid and
                    // the mesh.
                    panX += dx;
                    panY += dy;
                }
                else
                {
                    // At 0.009 rad per pixel, a 100 px drag turns the model about 0.9 rad (52°).
                    // Pitch is clamped to ±1.48 rad (about 85°) so the view cannot pass the
                    // vertical; yaw is unbounded because only its sine and cosine are used.
                    owner.yaw += dx * 0.009f;
                    owner.pitch = Math.Max(-1.48f, Math.Min(1.48f, owner.pitch + dy * 0.009f));
                }
                lastPoint = e.Location;
                Invalidate();
            }

            protected override void OnMouseWheel(MouseEventArgs e)
            {
                base.OnMouseWheel(e);
                // Only the sign of Delta is used, so each wheel event scales by a full step
                // regardless of wheel resolution. One step in and one out gives 1.12 × 0.89 =
                // 0.9968, not exactly 1.
                owner.zoom *= e.Delta > 0 ? 1.12f : 0.89f;
                owner.zoom = Math.Max(0.08f, Math.Min(30f, owner.zoom));
                Invalidate();
            }

            /// <summary>
            /// Clear, grid and axes are drawn first, so the mesh paints over them; with no mesh the
            /// hint replaces the model.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(BackColor);
                DrawGrid(g);
                if (owner.showAxes) DrawAxes(g);
                if (owner.mesh == null) { DrawEmptyHint(g); return; }
                DrawMesh(g, owner.mesh);
            }

            private void DrawGrid(Graphics g)
            {
                using (Pen pen = new Pen(Color.FromArgb(28, 104, 121, 151)))
                {
                    // The grid is anchored 72% of the way down and moves with pan, but ignores
                    // rotation and zoom, so it stays a fixed floor-like backdrop.
                    float cx = ClientSize.Width / 2f + panX, cy = ClientSize.Height * 0.72f + panY;
                    for (int i = -6; i <= 6; i++)
                    {
                        // Lines fan from 26 px spacing at the top to 48 px at the bottom; for i =
                        // 6 a line runs from cx+156 to cx+288. The cross lines are 15 px apart and
                        // span ±155 px.
                        g.DrawLine(pen, cx + i * 26, cy - 90, cx + i * 48, cy + 105);
                        g.DrawLine(pen, cx - 155, cy + i * 15, cx + 155, cy + i * 15);
                    }
                }
            }

            private void DrawAxes(Graphics g)
            {
                // The axis indicator sits at a fixed spot near the bottom-left and does not follow
                // the model's rotation.
                float x = 48, y = ClientSize.Height - 42;
                DrawAxis(g, x, y, x + 23, y, Color.FromArgb(255, 105, 115), "X");
                DrawAxis(g, x, y, x, y - 23, Color.FromArgb(104, 220, 156), "Y");
                DrawAxis(g, x, y, x + 16, y + 13, Color.FromArgb(99, 163, 255), "Z");
            }

            private static void DrawAxis(Graphics g, float x1, float y1, float x2, float y2, Color color, string label)
            {
                using (Pen p = new Pen(color, 2f)) g.DrawLine(p, x1, y1, x2, y2);
                using (SolidBrush b = new SolidBrush(color)) g.DrawString(label, SystemFonts.MessageBoxFont, b, x2, y2);
            }

            /// <summary>
            /// The text is measured so it is centred in both directions in the current client area.
            /// </summary>
            private void DrawEmptyHint(Graphics g)
            {
                string text = "Open a 3D file to view.";
                using (Font font = new Font("Segoe UI", 13f, FontStyle.Regular))
                using (SolidBrush brush = new SolidBrush(ZenTheme.Muted))
                {
                    SizeF size = g.MeasureString(text, font);
                    g.DrawString(text, font, brush, (ClientSize.Width - size.Width) / 2f, (ClientSize.Height - size.Height) / 2f);
                }
            }

            private void DrawMesh(Graphics g, Mesh model)
            {
                float cx = ClientSize.Width / 2f + panX;
                float cy = ClientSize.Height / 2f + panY;
                // The base scale is 37% of the shorter client side times zoom; a 640×385 client at
                // zoom 1 gives 385 × 0.37 ≈ 142 px per model unit.
                float scale = Math.Min(ClientSize.Width, ClientSize.Height) * 0.37f * owner.zoom;
                float cyaw = (float)Math.Cos(owner.yaw), syaw = (float)Math.Sin(owner.yaw);
                float cp = (float)Math.Cos(owner.pitch), sp = (float)Math.Sin(owner.pitch);
                List<ProjectedTriangle> faces = new List<ProjectedTriangle>(model.Triangles.Count);

                for (int i = 0; i < model.Triangles.Count; i++)
                {
                    Triangle t = model.Triangles[i];
                    // Vertices are rotated once for every triangle that uses them, not once per
                    // vertex.
                    Point3 a = Rotate(model.Vertices[t.A], cyaw, syaw, cp, sp);
                    Point3 b = Rotate(model.Vertices[t.B], cyaw, syaw, cp, sp);
                    Point3 c = Rotate(model.Vertices[t.C], cyaw, syaw, cp, sp);
                    PointF p1 = Project(a, cx, cy, scale), p2 = Project(b, cx, cy, scale), p3 = Project(c, cx, cy, scale);
                    // The average Z of the three rotated corners serves as the sort key; larger Z
                    // is drawn smaller by Project, meaning farther away.
                    float depth = (a.Z + b.Z + c.Z) / 3f;
                    // The face normal is the cross product of two edges; a degenerate triangle
                    // gives length 0, keeps a zero normal and therefore gets light 0.
                    Point3 normal = Cross(Subtract(b, a), Subtract(c, a));
                    float length = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                    if (length > 0) { normal.X /= length; normal.Y /= length; normal.Z /= length; }
                    // Abs makes the shading two-sided, so triangle winding does not matter. The
                    // light vector has length about 1.004, so light ranges from 0 to about 1.
                    float light = Math.Abs(normal.X * -0.35f + normal.Y * 0.65f + normal.Z * -0.68f);
                    // With light 0.5, value = 92 + 77 = 169; the floor of 92 means the clamp at 70
                    // is never reached, and a light near 1 gives about 247.
                    int value = Math.Max(70, Math.Min(255, 92 + (int)(light * 155)));
                    // Each channel of the model colour is scaled by value/255 with integer
                    // division, so the default red channel 95 at value 169 becomes 62; value never
                    // exceeds 255, so no channel exceeds the model colour.
                    Color color = Color.FromArgb(value * owner.modelColor.R / 255, value * owner.modelColor.G / 255, value * owner.modelColor.B / 255);
                    faces.Add(new ProjectedTriangle { A = p1, B = p2, C = p3, Depth = depth, Color = color });
                }

                // Sorting by descending depth paints the farthest faces first, so nearer faces
                // cover them; no back faces are culled, they are simply overpainted.
                faces.Sort((x, y) => y.Depth.CompareTo(x.Depth));
                using (Pen edge = new Pen(Color.FromArgb(205, 18, 25, 41), 0.7f))
                {
                    for (int i = 0; i < faces.Count; i++)
                    {
                        ProjectedTriangle face = faces[i];
                        PointF[] points = new[] { face.A, face.B, face.C };
                        // Triangles whose bounding box misses the client area are skipped before
                        // any pen or brush is created.
                        if (!IsOnScreen(points)) continue;
                        if (owner.wireframe)
                        {
                            // Wireframe draws only outlines in the model colour, so edges behind
                            // other faces stay visible.
                            using (Pen wire = new Pen(owner.modelColor, 1f)) g.DrawPolygon(wire, points);
                        }
                        else
                        {
                            // The fill is followed by a dark, mostly opaque outline that marks
                            // each facet.
                            using (SolidBrush brush = new SolidBrush(face.Color)) g.FillPolygon(brush, points);
                            g.DrawPolygon(edge, points);
                        }
                    }
                }
            }

            private bool IsOnScreen(PointF[] p)
            {
                // The rectangle is the axis-aligned bounding box of the three projected corners.
                RectangleF bounds = new RectangleF(Math.Min(p[0].X, Math.Min(p[1].X, p[2].X)), Math.Min(p[0].Y, Math.Min(p[1].Y, p[2].Y)),
                    Math.Max(p[0].X, Math.Max(p[1].X, p[2].X)) - Math.Min(p[0].X, Math.Min(p[1].X, p[2].X)),
                    Math.Max(p[0].Y, Math.Max(p[1].Y, p[2].Y)) - Math.Min(p[0].Y, Math.Min(p[1].Y, p[2].Y)));
                return bounds.IntersectsWith(ClientRectangle);
            }

            /// <summary>
            /// Rotates about the Y axis by yaw, then about the X axis by pitch, using cosines and
            /// sines computed once per frame in DrawMesh.
            /// </summary>
            private static Point3 Rotate(Point3 p, float cyaw, float syaw, float cp, float sp)
            {
                float x = p.X * cyaw - p.Z * syaw;
                float z = p.X * syaw + p.Z * cyaw;
                float y = p.Y * cp - z * sp;
                z = p.Y * sp + z * cp;
                return new Point3(x, y, z);
            }

            /// <summary>
            /// The factor 3.2/(3.2+z) gives 1 at z = 0, about 0.76 at z = 1 and about 1.45 at z =
            /// -1. Rotated normalized coordinates stay within √3 of the origin, giving factors
            /// between about 0.65 and 2.17, so the clamp only matters for points outside that
            /// range. Y is negated because screen Y grows downward.
            /// </summary>
            private static PointF Project(Point3 p, float cx, float cy, float scale)
            {
                float perspective = 3.2f / (3.2f + p.Z);
                perspective = Math.Max(0.35f, Math.Min(2.2f, perspective));
                return new PointF(cx + p.X * scale * perspective, cy - p.Y * scale * perspective);
            }

            private static Point3 Subtract(Point3 a, Point3 b) { return new Point3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
            private static Point3 Cross(Point3 a, Point3 b) { return new Point3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        }

        private sealed class ProjectedTriangle
        {
            public PointF A;
            public PointF B;
            public PointF C;
            public float Depth;
            public Color Color;
        }

        /// <summary>
        /// Holds vertex positions and zero-based index triangles; both lists are filled by
        /// MeshReader and then changed in place by Normalize.
        /// </summary>
        private sealed class Mesh
        {
            public readonly List<Point3> Vertices = new List<Point3>();
            public readonly List<Triangle> Triangles = new List<Triangle>();

            /// <summary>
            /// Moves the bounding-box centre to the origin and scales uniformly so the longest side
            /// becomes 2, keeping every coordinate within [-1, 1]. A box of 0..10 × 0..4 × 0..2 has
            /// centre (5, 2, 1) and scale 0.2, giving x in [-1, 1] and y in [-0.4, 0.4]. A flat or
            /// single-point model with extent under 1e-6 is only recentred.
            /// </summary>
            public void Normalize()
            {
                if (Vertices.Count == 0) return;
                float minX = Vertices.Min(v => v.X), maxX = Vertices.Max(v => v.X);
                float minY = Vertices.Min(v => v.Y), maxY = Vertices.Max(v => v.Y);
                float minZ = Vertices.Min(v => v.Z), maxZ = Vertices.Max(v => v.Z);
                float cx = (minX + maxX) / 2f, cy = (minY + maxY) / 2f, cz = (minZ + maxZ) / 2f;
                float extent = Math.Max(maxX - minX, Math.Max(maxY - minY, maxZ - minZ));
                if (extent < 0.000001f) extent = 1f;
                float scale = 2f / extent;
                for (int i = 0; i < Vertices.Count; i++)
                {
                    Point3 v = Vertices[i];
                    Vertices[i] = new Point3((v.X - cx) * scale, (v.Y - cy) * scale, (v.Z - cz) * scale);
                }
            }
        }

        /// <summary>
        /// Mutable struct; DrawMesh normalizes a normal by assigning its fields in place.
        /// </summary>
        private struct Point3
        {
            public float X, Y, Z;
            public Point3(float x, float y, float z) { X = x; Y = y; Z = z; }
        }

        private struct Triangle
        {
            public int A, B, C;
            public Triangle(int a, int b, int c) { A = a; B = b; C = c; }
        }

        private static class MeshReader
        {
            /// <summary>
            /// The extension is compared in lower case, so ".OBJ" and ".obj" behave the same; an
            /// unknown extension throws, and LoadModel reports it as a failed load.
            /// </summary>
            public static Mesh Read(string path)
            {
                string extension = Path.GetExtension(path).ToLowerInvariant();
                if (extension == ".obj") return ReadObj(path);
                if (extension == ".stl") return ReadStl(path);
                if (extension == ".ply") return ReadPly(path);
                if (extension == ".off") return ReadOff(path);
                throw new NotSupportedException("This file extension wasn't supported. Use OBJ, STL, PLY ASCII or OFF.");
            }

            /// <summary>
            /// Only "v" and "f" lines are used; every other OBJ statement is ignored.
            /// </summary>
            private static Mesh ReadObj(string path)
            {
                Mesh mesh = new Mesh();
                foreach (string line in File.ReadAllLines(path))
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                    // A null separator array splits on any whitespace, and empty entries are
                    // dropped.
                    string[] parts = trimmed.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0) continue;
                    // A fourth coordinate is ignored, and vertex lines with fewer than three
                    // coordinates are skipped.
                    if (parts[0] == "v" && parts.Length >= 4)
                    {
                        mesh.Vertices.Add(new Point3(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])));
                    }
                    else if (parts[0] == "f" && parts.Length >= 4)
                    {
                        List<int> face = new List<int>();
                        for (int i = 1; i < parts.Length; i++)
                        {
                            // Only the part before the first '/' is used, so texture and normal
                            // references are ignored. Positive indices are 1-based, so 1 maps to
                            // 0; negative ones count back from the vertices read so far, so -1
                            // becomes the last vertex. A token that is not an integer throws and
                            // fails the whole load.
                            int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                            face.Add(index < 0 ? mesh.Vertices.Count + index : index - 1);
                        }
                        Triangulate(mesh, face);
                    }
                }
                return mesh;
            }

            /// <summary>
            /// A file is treated as binary only when its size is exactly 84 + 50 × count, for
            /// example 184 bytes for 2 triangles; otherwise the same bytes are parsed as ASCII
            /// text. The size is computed in ulong so a large count cannot overflow.
            /// </summary>
            private static Mesh ReadStl(string path)
            {
                Mesh mesh = new Mesh();
                byte[] data = File.ReadAllBytes(path);
                if (data.Length >= 84)
                {
                    uint triangleCount = BitConverter.ToUInt32(data, 80);
                    if (84UL + triangleCount * 50UL == (ulong)data.Length)
                    {
                        for (int i = 0; i < triangleCount; i++)
                        {
                            // Each 50-byte record starts with a 12-byte normal, which is skipped;
                            // the three corners follow as 12-byte float triples, and the last 2
                            // bytes are not read.
                            int offset = 84 + i * 50 + 12;
                            // Every triangle appends three new vertices, so a binary STL always
                            // yields three times as many vertices as triangles.
                            int a = AddStlVertex(mesh, data, offset), b = AddStlVertex(mesh, data, offset + 12), c = AddStlVertex(mesh, data, offset + 24);
                            mesh.Triangles.Add(new Triangle(a, b, c));
                        }
                        return mesh;
                    }
                }
                // Only lines starting with "vertex " (any case) are used; every three in a row
                // form a triangle, and one or two left over at the end are kept as vertices but
                // form no triangle.
                using (StringReader reader = new StringReader(Encoding.ASCII.GetString(data)))
                {
                    string line;
                    List<int> pending = new List<int>(3);
                    while ((line = reader.ReadLine()) != null)
                    {
                        string trimmed = line.Trim();
                        if (!trimmed.StartsWith("vertex ", StringComparison.OrdinalIgnoreCase)) continue;
                        string[] parts = trimmed.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        int index = mesh.Vertices.Count;
                        // A vertex line with fewer than three numbers makes this indexing throw,
                        // which LoadModel reports as a failed load.
                        mesh.Vertices.Add(new Point3(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])));
                        pending.Add(index);
                        if (pending.Count == 3) { mesh.Triangles.Add(new Triangle(pending[0], pending[1], pending[2])); pending.Clear(); }
                    }
                }
                return mesh;
            }

            private static int AddStlVertex(Mesh mesh, byte[] data, int offset)
            {
                int index = mesh.Vertices.Count;
                mesh.Vertices.Add(new Point3(BitConverter.ToSingle(data, offset), BitConverter.ToSingle(data, offset + 4), BitConverter.ToSingle(data, offset + 8)));
                return index;
            }

            /// <summary>
            /// Reads the header for the format and the vertex and face counts, then takes the next
            /// vertexCount lines as vertices and the following faceCount lines as faces. Only the
            /// first three numbers of a vertex line are read as x, y and z.
            /// </summary>
            private static Mesh ReadPly(string path)
            {
                Mesh mesh = new Mesh();
                using (StreamReader reader = new StreamReader(path))
                {
                    string line;
                    int vertexCount = 0, faceCount = 0;
                    bool ascii = false, endHeader = false;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] part = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        if (part.Length == 0) continue;
                        // Any format other than "ascii" leaves the flag false, and the check after
                        // the header then rejects the file.
                        if (part[0] == "format" && part.Length > 1) ascii = part[1] == "ascii";
                        if (part[0] == "element" && part.Length > 2 && part[1] == "vertex") vertexCount = int.Parse(part[2], CultureInfo.InvariantCulture);
                        if (part[0] == "element" && part.Length > 2 && part[1] == "face") faceCount = int.Parse(part[2], CultureInfo.InvariantCulture);
                        if (part[0] == "end_header") { endHeader = true; break; }
                    }
                    // A header that never reaches end_header is rejected here as well as a
                    // non-ASCII one.
                    if (!endHeader || !ascii) throw new NotSupportedException("This viewer supports PLY files on ASCII format (format ascii 1.0). Binary PLY files aren't yet supported.");
                    for (int i = 0; i < vertexCount; i++)
                    {
                        line = reader.ReadLine();
                        if (line == null) throw new InvalidDataException("PLY file truncated in the vertex list.");
                        string[] p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        if (p.Length < 3) throw new InvalidDataException("PLY vertex is invalid.");
                        mesh.Vertices.Add(new Point3(ParseFloat(p[0]), ParseFloat(p[1]), ParseFloat(p[2])));
                    }
                    for (int i = 0; i < faceCount; i++)
                    {
                        line = reader.ReadLine();
                        if (line == null) throw new InvalidDataException("PLY file truncated in the faces list.");
                        string[] p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        // The first number on a face line is its corner count; tokens after those
                        // corners are ignored. PLY indices are already zero-based and are used as
                        // they are.
                        int n = int.Parse(p[0], CultureInfo.InvariantCulture);
                        if (p.Length < n + 1) throw new InvalidDataException("PLY face is invalid.");
                        List<int> face = new List<int>();
                        for (int j = 0; j < n; j++) face.Add(int.Parse(p[j + 1], CultureInfo.InvariantCulture));
                        Triangulate(mesh, face);
                    }
                }
                return mesh;
            }

            /// <summary>
            /// Every non-comment line is split into one flat token list, and lineStarts records the
            /// token index where each line begins so a face can skip the rest of its line. Only
            /// lines that begin with '#' count as comments.
            /// </summary>
            private static Mesh ReadOff(string path)
            {
                Mesh mesh = new Mesh();
                List<string> tokens = new List<string>();
                HashSet<int> lineStarts = new HashSet<int>();
                foreach (string line in File.ReadAllLines(path))
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                    lineStarts.Add(tokens.Count);
                    tokens.AddRange(trimmed.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                }
                int offset = 0;
                // The OFF header keyword must be the first token after comments are removed.
                // Because all lines are flattened into one token stream, line breaks in the file
                // do not matter, except that the rest of a face's line is skipped.
                if (tokens.Count == 0 || tokens[offset++] != "OFF") throw new InvalidDataException("OFF Header is invalid.");
                // At least the vertex, face and edge counts must follow the keyword.
                if (tokens.Count < offset + 3) throw new InvalidDataException("OFF Header is incompleted.");
                int vertexCount = int.Parse(tokens[offset++], CultureInfo.InvariantCulture);
                int faceCount = int.Parse(tokens[offset++], CultureInfo.InvariantCulture);
                // The edge count is skipped without being parsed.
                offset++;
                // Vertices are taken as consecutive token triples; running out of tokens throws,
                // which LoadModel reports as a failed load.
                for (int i = 0; i < vertexCount; i++) mesh.Vertices.Add(new Point3(ParseFloat(tokens[offset++]), ParseFloat(tokens[offset++]), ParseFloat(tokens[offset++])));
                for (int i = 0; i < faceCount; i++)
                {
                    int n = int.Parse(tokens[offset++], CultureInfo.InvariantCulture);
                    List<int> face = new List<int>();
                    for (int j = 0; j < n; j++) face.Add(int.Parse(tokens[offset++], CultureInfo.InvariantCulture));
                    // A face line may end with colour values; they are skipped up to the next line.
                    while (offset < tokens.Count && !lineStarts.Contains(offset)) offset++;
                    Triangulate(mesh, face);
                }
                return mesh;
            }

            /// <summary>
            /// Splits a polygon into a fan around its first corner, so n corners give n − 2
            /// triangles: a quad (0, 1, 2, 3) becomes (0, 1, 2) and (0, 2, 3). Faces with fewer
            /// than three corners add nothing, and any triangle with an index outside the vertex
            /// list is dropped without an error.
            /// </summary>
            private static void Triangulate(Mesh mesh, IList<int> face)
            {
                for (int i = 1; i < face.Count - 1; i++)
                {
                    int a = face[0], b = face[i], c = face[i + 1];
                    if (a >= 0 && b >= 0 && c >= 0 && a < mesh.Vertices.Count && b < mesh.Vertices.Count && c < mesh.Vertices.Count)
                        mesh.Triangles.Add(new Triangle(a, b, c));
                }
            }

            /// <summary>
            /// The invariant culture makes '.' the decimal separator whatever the system locale is,
            /// and NumberStyles.Float accepts a sign and an exponent such as 1e-3; text it cannot
            /// parse throws FormatException.
            /// </summary>
            private static float ParseFloat(string text)
            {
                return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
