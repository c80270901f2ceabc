using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono is not thread-safe, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DralaRia.Core.Tests
{
    /// <summary>
    /// Puts controls on a shown form as a program would, and reaches the parts and input
    /// handlers that a user would.
    /// </summary>
    internal static class Host
    {
        public static Form Show(Control control)
        {
            Form form = new Form { Size = new Size(1000, 760) };
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Every child control of type T, depth first, in the order they were added.
        /// </summary>
        public static List<T> All<T>(Control parent) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control child in parent.Controls)
            {
                if (child is T) found.Add((T)child);
                found.AddRange(All<T>(child));
            }
            return found;
        }

        public static T Find<T>(Control parent) where T : Control
        {
            return All<T>(parent)[0];
        }

        /// <summary>
        /// Delivers input as the window would, by calling the control's protected On… handler.
        /// </summary>
        public static void Raise(Control control, string handler, EventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }

        public static void Mouse(Control control, string handler, int x, int y, MouseButtons button = MouseButtons.Left, int delta = 0)
        {
            Raise(control, handler, new MouseEventArgs(button, 1, x, y, delta));
        }

        public static void Key(Control control, Keys key)
        {
            Raise(control, "OnKeyDown", new KeyEventArgs(key));
        }

        public static Bitmap Render(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        /// <summary>
        /// How many pixels of the control's drawing are exactly the colour.
        /// </summary>
        public static int Count(Control control, Color color)
        {
            int count = 0;
            using (Bitmap image = Render(control))
                for (int x = 0; x < image.Width; x++) for (int y = 0; y < image.Height; y++) if (image.GetPixel(x, y).ToArgb() == color.ToArgb()) count++;
            return count;
        }

        /// <summary>
        /// The control's drawing as bytes, for telling whether two drawings are the same.
        /// </summary>
        public static byte[] Snapshot(Control control)
        {
            using (Bitmap image = Render(control)) using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The row of column x whose pixel is nearest to the colour.
        /// </summary>
        public static int NearestRow(Bitmap bitmap, int x, Color color)
        {
            int best = -1, bestDistance = int.MaxValue;
            for (int y = 0; y < bitmap.Height; y++)
            {
                Color c = bitmap.GetPixel(x, y);
                int distance = Math.Abs(c.R - color.R) + Math.Abs(c.G - color.G) + Math.Abs(c.B - color.B);
                if (distance < bestDistance) { best = y; bestDistance = distance; }
            }
            return best;
        }

        public static string TempFile(string extension, byte[] content)
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            System.IO.File.WriteAllBytes(path, content);
            return path;
        }

        public static string TempFile(string extension, string content)
        {
            return TempFile(extension, System.Text.Encoding.UTF8.GetBytes(content));
        }
    }
}
