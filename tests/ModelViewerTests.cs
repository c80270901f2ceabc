/*
 * Exercises ZenModelViewer end to end: model text or bytes are written to temporary files through
 * Host, loaded with LoadModel, and checked through VertexCount, TriangleCount, the ModelLoaded and
 * ModelError events, and pixel snapshots of the viewport child. Mouse input is driven by invoking
 * the viewport's handlers by name. View changes are detected by comparing snapshots for exact
 * equality. Bad file content is reported through ModelError, while a blank or absent path throws
 * from LoadModel itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class ModelViewerTests
    {
        // A unit cube: quads, one face by negative indices, one with texture/normal parts.
        private const string Cube =
            "# cube\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\nv 1 0 1\nv 1 1 1\nv 0 1 1\n" +
            "f 1 2 3 4\nf -4 -3 -2 -1\nf 1/1/1 2/2/2 6/6/6 5/5/5\nf 2 3 7 6\nf 3 4 8 7\nf 4 1 5 8\n";

        /// <summary>
        /// Builds a binary STL image: an 80-byte space-padded header, a 32-bit triangle count, then
        /// per triangle 12 zero bytes for the normal, the given floats and a zero 16-bit attribute.
        /// With nine floats each record is 50 bytes, so two triangles give 84 + 100 = 184 bytes.
        /// </summary>
        private static byte[] BinaryStl(string header, params float[][] triangles)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes(header.PadRight(80)));
            w.Write(triangles.Length);
            foreach (float[] t in triangles) { w.Write(new byte[12]); foreach (float v in t) w.Write(v); w.Write((ushort)0); }
            return stream.ToArray();
        }

        [Fact]
        public void LoadsAModelAndOrbitsZoomsAndResets()
        {
            ZenModelViewer viewer = new ZenModelViewer();
            // Any load failure ends the test here.
            viewer.ModelError += (s, e) => Assert.Fail(e.Message);
            using (Host.Show(viewer))
            {
                int loaded = 0;
                viewer.ModelLoaded += (s, e) => loaded++;
                viewer.LoadModel(Host.TempFile(".obj", Cube));
                Assert.Equal(1, loaded);
                Assert.Equal(8, viewer.VertexCount);
                // Six quads split into two triangles each give 12. The negative-index face
                // resolves against the eight vertices to 5 6 7 8, and the slash-separated face
                // still counts as one quad.
                Assert.Equal(12, viewer.TriangleCount);

                Control viewport = viewer.Controls[0];
                viewer.Wireframe = true;
                // More than 100 viewport pixels in ModelColor is a loose check that wireframe
                // edges were drawn at all.
                Assert.True(Host.Count(viewport, viewer.ModelColor) > 100);
                viewer.Wireframe = false;

                byte[] start = Host.Snapshot(viewport);
                // A wheel delta of 120 is one notch. The zoom must change the picture, and
                // FitModel must bring back the exact first image.
                Host.Mouse(viewport, "OnMouseWheel", 10, 10, MouseButtons.None, 120);
                Assert.NotEqual(start, Host.Snapshot(viewport));
                viewer.FitModel();
                Assert.Equal(start, Host.Snapshot(viewport));
                // A drag from (100,100) to (160,130) changes the view, and ResetView must undo it
                // exactly.
                Host.Mouse(viewport, "OnMouseDown", 100, 100);
                Host.Mouse(viewport, "OnMouseMove", 160, 130);
                Host.Mouse(viewport, "OnMouseUp", 160, 130);
                Assert.NotEqual(start, Host.Snapshot(viewport));
                viewer.ResetView();
                Assert.Equal(start, Host.Snapshot(viewport));
                // A right drag pans, and panning outlives ResetView.
                Host.Mouse(viewport, "OnMouseDown", 100, 100, MouseButtons.Right);
                Host.Mouse(viewport, "OnMouseMove", 130, 100, MouseButtons.Right);
                Host.Mouse(viewport, "OnMouseUp", 130, 100, MouseButtons.Right);
                viewer.ResetView();
                Assert.NotEqual(start, Host.Snapshot(viewport));
            }
        }

        [Fact]
        public void ReadsStlPlyAndOffByTheirRules()
        {
            ZenModelViewer viewer = new ZenModelViewer();
            // Rethrowing turns any load error into a test failure that carries the original
            // exception.
            viewer.ModelError += (s, e) => { throw e.Exception; };
            float[] triangle = { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
            // Binary STL is told by its length alone, even with a header starting "solid".
            viewer.LoadModel(Host.TempFile(".stl", BinaryStl("solid cube", triangle, triangle)));
            Assert.Equal(2, viewer.TriangleCount);
            // Two identical triangles still give six vertices, so STL corners are counted per
            // triangle.
            Assert.Equal(6, viewer.VertexCount);
            viewer.LoadModel(Host.TempFile(".stl", "solid t\nfacet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 1 0 0\nvertex 0 1 0\nendloop\nendfacet\nvertex 5 5 5\nendsolid\n"));
            Assert.Equal(1, viewer.TriangleCount);
            // The stray vertex after endfacet is counted but forms no triangle.
            Assert.Equal(4, viewer.VertexCount);
            viewer.LoadModel(Host.TempFile(".ply", "ply\nformat ascii 1.0\nelement vertex 4\nproperty float x\nproperty float y\nproperty float z\nelement face 2\nproperty list uchar int vertex_indices\nend_header\n0 0 0\n1 0 0\n1 1 0\n0 1 1\n4 0 1 2 3\n3 0 2 3\n"));
            Assert.Equal(3, viewer.TriangleCount);
            // OFF vertex coordinates may run across line breaks: "0 0 0 1 0 0" holds two vertices,
            // and the one quad gives two triangles.
            viewer.LoadModel(Host.TempFile(".off", "OFF\n# comment\n4 1 0\n0 0 0 1 0 0\n1 1 0 0 1 1\n4 0 1 2 3\n"));
            Assert.Equal(2, viewer.TriangleCount);
            // Colour values after a face's indices belong to that face alone.
            viewer.LoadModel(Host.TempFile(".off", "OFF\n4 2 0\n0 0 0\n1 0 0\n1 1 0\n0 1 1\n3 0 1 2 255 0 0\n3 0 2 3 0.5 0.5 0.5 1\n"));
            Assert.Equal(2, viewer.TriangleCount);
        }

        [Fact]
        public void BadModelsRaiseModelErrorAndKeepThePreviousOne()
        {
            ZenModelViewer viewer = new ZenModelViewer();
            List<Exception> errors = new List<Exception>();
            viewer.ModelError += (s, e) => errors.Add(e.Exception);
            viewer.LoadModel(Host.TempFile(".obj", Cube));
            // A blank path and an absent file throw from LoadModel directly, instead of reaching
            // the errors list.
            Assert.Throws<ArgumentException>(() => viewer.LoadModel(" "));
            Assert.Throws<FileNotFoundException>(() => viewer.LoadModel(Path.Combine(Path.GetTempPath(), "missing.obj")));
            string[][] bad =
            {
                new[] { ".ply", "ply\nformat binary_little_endian 1.0\nelement vertex 0\nend_header\n" },
                new[] { ".off", "OFX\n3 1 0\n" },
                new[] { ".off", "OFF\n3 1\n" },
                new[] { ".obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 9\n" },
                new[] { ".3ds", "v 0 0 0\n" },
            };
            // Each load reports through ModelError, in the order listed: binary PLY, a wrong OFF
            // magic, an OFF count line lacking its edge count, an OBJ face index past the three
            // vertices, and an unknown extension.
            foreach (string[] file in bad) viewer.LoadModel(Host.TempFile(file[0], file[1]));
            Assert.IsType<NotSupportedException>(errors[0]);
            Assert.Equal("OFF Header is invalid.", errors[1].Message);
            Assert.Equal("OFF Header is incompleted.", errors[2].Message);
            Assert.Equal("The file cannot was opened.", errors[3].Message);
            Assert.IsType<NotSupportedException>(errors[4]);
            // The cube loaded first survives every failed load.
            Assert.Equal(12, viewer.TriangleCount);
        }
    }
}
