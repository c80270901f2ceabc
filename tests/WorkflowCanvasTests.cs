/*
 * Checks ZenWorkflowCanvas graph editing and mouse dragging on a shown canvas. The first test
 * builds three nodes and connects them. It then checks link deduplication, argument errors, node
 * fill colour, and that removing a node drops its links. The second checks press-to-select, drag
 * movement and clamping to the canvas.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class WorkflowCanvasTests
    {
        [Fact]
        public void BuildsConnectsRemovesAndClearsAGraph()
        {
            ZenWorkflowCanvas canvas = new ZenWorkflowCanvas();
            using (Host.Show(canvas))
            {
                ZenWorkflowNode read = canvas.AddNode("Read", 10, 10);
                ZenWorkflowNode parse = canvas.AddNode("Parse", "tokens", new Point(300, 10), Color.Red);
                ZenWorkflowNode write = canvas.AddNode("Write", 600, 10);
                canvas.Connect(read, parse); canvas.Connect(read, parse); canvas.Connect(parse, write); canvas.Connect(write, parse);
                // An identical pair is kept once; the reverse direction is a link of its own.
                Assert.Equal(3, canvas.Connections.Count);
                // Connections keep call order, so index 0 is the first read-to-parse link.
                Assert.Equal(parse.Id, canvas.Connections[0].ToId);
                // A node cannot link to itself, nor to a node built outside this canvas.
                Assert.Throws<ArgumentException>(() => canvas.Connect(read, read));
                Assert.Throws<ArgumentException>(() => canvas.Connect(read, new ZenWorkflowNode("Elsewhere", Point.Empty, Color.Red)));
                // Nodes are drawn as rounded boxes filled with SurfaceRaised.
                using (Bitmap image = Host.Render(canvas)) Assert.Equal(ZenTheme.SurfaceRaised.ToArgb(), image.GetPixel(320, 60).ToArgb());

                // All three links touch parse, so removing it empties Connections while read and
                // write keep their order.
                canvas.RemoveNode(parse);
                Assert.Equal(new[] { read, write }, canvas.Nodes);
                Assert.Empty(canvas.Connections);
                canvas.ClearWorkflow();
                Assert.Empty(canvas.Nodes);
            }
        }

        [Fact]
        public void PressSelectsTheTopNodeAndDragMovesItWithinTheCanvas()
        {
            ZenWorkflowCanvas canvas = new ZenWorkflowCanvas();
            using (Host.Show(canvas))
            {
                canvas.AddNode("Below", 0, 0);
                ZenWorkflowNode top = canvas.AddNode("Top", 50, 0);
                ZenWorkflowNode selected = null;
                canvas.NodeSelected += (s, e) => selected = e.Node;

                // The press at (60,20) picks the later-added Top. Moving to (160,120) shifts it by
                // (100,100), from (50,0) to (150,100).
                Host.Mouse(canvas, "OnMouseDown", 60, 20);
                Host.Mouse(canvas, "OnMouseMove", 160, 120);
                Assert.Same(top, selected);
                Assert.Equal(new Point(150, 100), top.Location);
                // Moving back to the origin would put the node at (-100,-100), but it is held at
                // (0,0) inside the canvas.
                Host.Mouse(canvas, "OnMouseMove", 0, 0);
                Assert.Equal(Point.Empty, top.Location);
                Host.Mouse(canvas, "OnMouseUp", 0, 0);
                // After release, further moves no longer drag the node.
                Host.Mouse(canvas, "OnMouseMove", 300, 300);
                Assert.Equal(Point.Empty, top.Location);

                selected = null;
                // A right press does not select.
                Host.Mouse(canvas, "OnMouseDown", 60, 20, MouseButtons.Right);
                Assert.Null(selected);
            }
        }
    }
}
