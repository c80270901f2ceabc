/*
 * Drives ZenWaveformAnalyzer with WAV files built in memory and written to temporary files. Wave
 * and Samples produce the RIFF bytes, LoadWave reads them, and PeakTop measures the rendered
 * amplitude on the analyzer's first child control. One test checks duration, rate, channels, peak
 * height and click-to-seek. Another checks that every supported sample format draws the same peak
 * row. The last checks each LoadError message, and that a failed load clears what was loaded
 * before.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class WaveformAnalyzerTests
    {
        /// <summary>
        /// A RIFF/WAVE file: a fmt chunk, the extra chunks given, then a data chunk.
        /// </summary>
        private static byte[] Wave(ushort format, ushort channels, int rate, ushort bits, byte[] data, params byte[][] extra)
        {
            // The RIFF size field counts the body from WAVE onward, so the body is built first and
            // its length is written ahead of it.
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write(format); w.Write(channels); w.Write(rate);
            // Byte rate and block align are derived: stereo 16-bit at 16384 Hz gives 65536 bytes
            // per second and 4 bytes per frame.
            w.Write(rate * channels * bits / 8); w.Write((ushort)(channels * bits / 8)); w.Write(bits);
            // Extra chunks are written as given, so the caller must supply each chunk's id, size
            // and any pad byte.
            foreach (byte[] chunk in extra) w.Write(chunk);
            // With no extra chunks the layout is fixed: WAVE sits at offset 8, the data id at 36
            // and its size at 40, which the broken cases below patch.
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data.Length); w.Write(data);
            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("RIFF")); f.Write((int)body.Length); f.Write(body.ToArray());
            return file.ToArray();
        }

        /// <summary>
        /// Mono frames alternating between +half and -half of full scale, one sample encoded by
        /// the function given.
        /// </summary>
        private static byte[] Samples(int frames, Func<bool, byte[]> encode)
        {
            List<byte> data = new List<byte>();
            for (int i = 0; i < frames; i++) data.AddRange(encode(i % 2 == 0));
            return data.ToArray();
        }

        /// <summary>
        /// The top row of the peak drawn in the middle column of the wave surface.
        /// </summary>
        private static int PeakTop(ZenWaveformAnalyzer analyzer)
        {
            Control surface = analyzer.Controls[0];
            using (Bitmap image = Host.Render(surface))
                for (int y = 0; y < image.Height; y++)
                {
                    // Only the middle column is scanned, top down. A colour whose summed RGB
                    // distance from WaveColor is under 60 counts as wave, and -1 means the column
                    // holds none.
                    Color c = image.GetPixel(image.Width / 2, y);
                    if (Math.Abs(c.R - analyzer.WaveColor.R) + Math.Abs(c.G - analyzer.WaveColor.G) + Math.Abs(c.B - analyzer.WaveColor.B) < 60) return y;
                }
            return -1;
        }

        [Fact]
        public void ReadsAWaveDrawsItsPeaksAndSeeksOnClick()
        {
            ZenWaveformAnalyzer analyzer = new ZenWaveformAnalyzer();
            // Without a handler a load error opens a dialog, which would wait for a click.
            analyzer.LoadError += (s, e) => Assert.Fail(e.Message);
            using (Host.Show(analyzer))
            {
                // Stereo 16-bit, one second at 16384 Hz, after an odd-sized chunk and its pad byte.
                // Each of the 8192 columns then holds one frame up and one down.
                byte[] data = Samples(16384, up => { short v = (short)(up ? 16384 : -16384); return new[] { (byte)v, (byte)(v >> 8), (byte)v, (byte)(v >> 8) }; });
                // A LIST chunk of size 3 is three data bytes then a zero pad, since RIFF chunks
                // are aligned to even sizes. The reader must skip the pad to reach data.
                byte[] list = new byte[] { (byte)'L', (byte)'I', (byte)'S', (byte)'T', 3, 0, 0, 0, 1, 2, 3, 0 };
                analyzer.LoadWave(Host.TempFile(".wav", Wave(1, 2, 16384, 16, data, list)));
                // 16384 frames at 16384 Hz make exactly one second.
                Assert.Equal(1.0, analyzer.DurationSeconds);
                Assert.Equal(16384, analyzer.SampleRate);
                Assert.Equal(2, analyzer.Channels);
                // Half scale reaches 0.46 * 0.5 of the height above the middle.
                Control surface = analyzer.Controls[0];
                // The first wave row must land within 2 px of 0.23 of the height above centre. For
                // example, a 200 px surface gives 100 - 46 = 54.
                Assert.InRange(PeakTop(analyzer), surface.Height / 2 - surface.Height * 0.23 - 2, surface.Height / 2 - surface.Height * 0.23 + 2);

                double seeked = -1;
                analyzer.SeekRequested += (s, e) => seeked = e.PositionSeconds;
                // A press a quarter of the way across must seek to 0.25 of the one-second file,
                // both in the event and in PositionSeconds.
                Host.Mouse(surface, "OnMouseDown", surface.Width / 4, 10);
                Assert.Equal(0.25, seeked, 3);
                Assert.Equal(0.25, analyzer.PositionSeconds, 3);
            }
        }

        [Fact]
        public void EverySampleFormatDrawsTheSameScale()
        {
            ZenWaveformAnalyzer analyzer = new ZenWaveformAnalyzer();
            // Without a handler a load error opens a dialog, which would wait for a click.
            analyzer.LoadError += (s, e) => Assert.Fail(e.Message);
            using (Host.Show(analyzer))
            {
                analyzer.LoadWave(Host.TempFile(".wav", Wave(1, 1, 16384, 16, Samples(16384, up => BitConverter.GetBytes((short)(up ? 16384 : -16384))))));
                // The 16-bit half-scale file sets the reference row, which every later format must
                // match pixel for pixel.
                int expected = PeakTop(analyzer);
                Assert.True(expected > 0);
                // Each file encodes plus and minus half scale: 8-bit unsigned 192 and 64 around a
                // midpoint of 128, 24-bit little-endian 0x400000 and its negative, 32-bit ±2^30,
                // and IEEE float (format 3) ±0.5.
                byte[][] files =
                {
                    Wave(1, 1, 16384, 8, Samples(16384, up => new[] { (byte)(up ? 192 : 64) })),
                    Wave(1, 1, 16384, 24, Samples(16384, up => up ? new byte[] { 0, 0, 0x40 } : new byte[] { 0, 0, 0xC0 })),
                    Wave(1, 1, 16384, 32, Samples(16384, up => BitConverter.GetBytes(up ? 1 << 30 : -(1 << 30)))),
                    Wave(3, 1, 16384, 32, Samples(16384, up => BitConverter.GetBytes(up ? 0.5F : -0.5F))),
                };
                foreach (byte[] file in files)
                {
                    analyzer.LoadWave(Host.TempFile(".wav", file));
                    Assert.Equal(1.0, analyzer.DurationSeconds);
                    Assert.Equal(expected, PeakTop(analyzer));
                }
            }
        }

        [Fact]
        public void BrokenOrUnsupportedFilesRaiseLoadError()
        {
            ZenWaveformAnalyzer analyzer = new ZenWaveformAnalyzer();
            string message = null;
            analyzer.LoadError += (s, e) => message = e.Message;
            // Ten 16-bit frames give 20 data bytes, so the valid file is 44 bytes long.
            byte[] pcm = Samples(10, up => new byte[] { 1, 0 });
            byte[] valid = Wave(1, 1, 1000, 16, pcm);
            // Each corruption patches one byte of the fixed layout. Offset 8 breaks WAVE, offset
            // 40 makes the data size 200 against the 20 bytes present, and offset 36 renames the
            // data chunk so none is found.
            byte[] notWave = (byte[])valid.Clone(); notWave[8] = (byte)'X';
            byte[] overlong = (byte[])valid.Clone(); overlong[40] = 200;
            byte[] noData = (byte[])valid.Clone(); noData[36] = (byte)'j';
            // Forty zero bytes carry no RIFF tag. Format 2 is refused, float must be 32-bit, and
            // PCM must be 8, 16, 24 or 32 bits.
            Dictionary<string, byte[]> cases = new Dictionary<string, byte[]>
            {
                { "RIFF file ivalid.", new byte[40] },
                { "This isn't a WAV file.", notWave },
                { "Chunk WAV corrupted.", overlong },
                { "This WAV is corrupted.", noData },
                { "WAV format without support. Use PCM or IEEE-float files.", Wave(2, 1, 1000, 16, pcm) },
                { "This viewer accept float IEEE 32-bit.", Wave(3, 1, 1000, 64, new byte[16]) },
                { "PCM accepted: 8, 16, 24 or 32 bits.", Wave(1, 1, 1000, 12, pcm) },
            };
            foreach (KeyValuePair<string, byte[]> c in cases)
            {
                // Reset before each load, so a case that raised nothing fails on null.
                message = null;
                analyzer.LoadWave(Host.TempFile(".wav", c.Value));
                Assert.Equal(c.Key, message);
            }

            // A failed load leaves nothing of the previous file: no duration, and clicks don't seek.
            using (Host.Show(analyzer))
            {
                // The valid load comes first so the test can tell that the failed load cleared it.
                analyzer.LoadWave(Host.TempFile(".wav", valid));
                analyzer.LoadWave(Host.TempFile(".wav", notWave));
                bool seeked = false;
                analyzer.SeekRequested += (s, e) => seeked = true;
                Host.Mouse(analyzer.Controls[0], "OnMouseDown", 10, 10);
                Assert.Equal(new object[] { 0.0, 0, 0, false }, new object[] { analyzer.DurationSeconds, analyzer.SampleRate, analyzer.Channels, seeked });
            }
        }
    }
}
