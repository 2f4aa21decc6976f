/*
 * Draws model objects and images to bitmaps and checks the pixels, and builds animated PNG and MNG
 * files chunk by chunk to check their decoders. Solid makes filled bitmaps; Paint runs a root
 * object's paint handler onto a black bitmap clipped to its size. Chunks splits a saved PNG into
 * its chunks, and Chunk, Int, Join and Data build new ones, each with a CRC-32, so the animation
 * tests can reuse the image data of ordinary PNGs. The last tests cover the shared image cache and
 * the sizing and wrapping of text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ThrottleLibrary.Imaging;
using ThrottleLibrary.model;
using ThrottleLibrary.Util;
using ThrottleLibrary.Util.Images;
using Xunit;
using static Tests.Model.M;

namespace Tests.Model
{
    public class GraphicsTests
    {
        static Bitmap Solid(int w, int h, Color c)
        {
            Bitmap b = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(b)) g.Clear(c);
            return b;
        }

        /// <summary>
        /// The background starts black, so any pixel that is not black was painted by the object.
        /// </summary>
        static Bitmap Paint(RootObject ro, int w, int h)
        {
            Bitmap b = Solid(w, h, Color.Black);
            using (TLGraphics g = new TLGraphics(Graphics.FromImage(b)))
            {
                // The clip covers the whole bitmap, so nothing the object paints inside it is
                // dropped.
                g.Clip = new Region(new Rectangle(0, 0, w, h));
                ro.Action_Paint(new TLPaintEventArgs(g, Point.Empty));
            }
            return b;
        }

        [Fact]
        public void ContainerWithCachePaintsTheSamePixels()
        {
            // The panel's top-left is (10, 10), so a child at (5, 5) is painted from (15, 15).
            ThrottleLibrary.model.inst.Panel panel = Container(10, 10, 60, 40);
            ThrottleLibrary.model.inst.Image image = new ThrottleLibrary.model.inst.Image();
            image.AutoSize = false;
            image.Move(5, 5);
            image.Resize(20, 20);
            // A 4×4 red picture is drawn at the image's 20×20 size, because AutoSize is off.
            image.Picture = new PictureWrapper(Solid(4, 4, Color.Red));
            panel.Add(image);
            panel.DoLoad();
            Bitmap plain = Paint(panel, 100, 100);
            // The same panel is painted again with its cache turned on, then half transparent.
            panel.HasCache = true;
            Bitmap cached = Paint(panel, 100, 100);
            panel.Transparency = 128;
            Bitmap half = Paint(panel, 100, 100);
            // Every third pixel in both directions is compared, enough to catch an offset or a
            // missing area.
            for (int y = 0; y < 100; y += 3)
                for (int x = 0; x < 100; x += 3)
                    Assert.Equal(plain.GetPixel(x, y), cached.GetPixel(x, y));
            // (20, 20) falls inside the image, which covers 15 to 34 on both axes.
            Assert.Equal(Color.Red.ToArgb(), plain.GetPixel(20, 20).ToArgb());
            // At transparency 128, red drawn over black gives a red channel near 128.
            Assert.InRange(half.GetPixel(20, 20).R, 120, 135);
        }

        [Fact]
        public void RotatedHandPointsWhereItsAngleSays()
        {
            // A hand 5 wide and 21 high turning about (2, 20), its tip red.
            Bitmap hand = Solid(5, 21, Color.White);
            // The top four rows are red, so the tip lies 17 to 20 pixels from the pivot at (2,
            // 20).
            using (Graphics g = Graphics.FromImage(hand)) g.FillRectangle(Brushes.Red, 0, 0, 5, 4);
            ThrottleImgRotable img = new ThrottleImgRotable(hand);
            img.SetCenter(2, 20);
            // The rotated copy carries its own Center, where the pivot ended up in the new bitmap.
            ThrottleImgRotable quarter = (ThrottleImgRotable)img.Rotate(90);
            Bitmap b = quarter.Bitmap;
            Point c = quarter.Center;
            // After 90 degrees the tip points right of the pivot; 18 pixels out lands in the red
            // band.
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(c.X + 18, c.Y).ToArgb());
            // Where the hand no longer reaches, the rotated bitmap is fully transparent.
            Assert.Equal(0, b.GetPixel(c.X, c.Y - 18).A);
            ThrottleImgRotable half = (ThrottleImgRotable)img.Rotate(180);
            // After 180 degrees the tip points straight down.
            Assert.Equal(Color.Red.ToArgb(), half.Bitmap.GetPixel(half.Center.X, half.Center.Y + 18).ToArgb());
        }

        /// <summary>
        /// The chunks of a PNG file, without its signature.
        /// </summary>
        static List<byte[]> Chunks(Bitmap b)
        {
            MemoryStream ms = new MemoryStream();
            b.Save(ms, ImageFormat.Png);
            byte[] png = ms.ToArray();
            List<byte[]> chunks = new List<byte[]>();
            // Offset 8 skips the signature. Each chunk's first four bytes are its data length,
            // big-endian, and the chunk spans that length plus 12: four bytes of length, four of
            // type, four of CRC.
            for (int pos = 8; pos < png.Length;)
            {
                int length = (png[pos] << 24) | (png[pos + 1] << 16) | (png[pos + 2] << 8) | png[pos + 3];
                byte[] chunk = new byte[length + 12];
                Array.Copy(png, pos, chunk, 0, chunk.Length);
                chunks.Add(chunk);
                pos += chunk.Length;
            }
            return chunks;
        }

        /// <summary>
        /// The type is the four ASCII bytes after the length.
        /// </summary>
        static string Type(byte[] chunk) { return System.Text.Encoding.ASCII.GetString(chunk, 4, 4); }

        /// <summary>
        /// Builds a complete PNG chunk: length, type, data, and the CRC-32 over type and data, as
        /// PNG requires.
        /// </summary>
        static byte[] Chunk(string type, byte[] data)
        {
            MemoryStream body = new MemoryStream();
            body.Write(System.Text.Encoding.ASCII.GetBytes(type), 0, 4);
            body.Write(data, 0, data.Length);
            byte[] td = body.ToArray();
            // Bitwise CRC-32 with the reflected polynomial, starting from all ones and inverted at
            // the end.
            uint crc = 0xFFFFFFFF;
            foreach (byte x in td)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            MemoryStream c = new MemoryStream();
            c.Write(Int(data.Length), 0, 4);
            c.Write(td, 0, td.Length);
            c.Write(Int((int)crc), 0, 4);
            return c.ToArray();
        }

        /// <summary>
        /// Big-endian, the byte order PNG uses for its integers.
        /// </summary>
        static byte[] Int(int v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static byte[] Join(params byte[][] parts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (byte[] p in parts) ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// Returns only the data of the first IDAT chunk, without its length, type and CRC.
        /// </summary>
        static byte[] Data(List<byte[]> chunks)
        {
            byte[] d = chunks.Find(c => Type(c) == "IDAT");
            byte[] data = new byte[d.Length - 12];
            Array.Copy(d, 8, data, 0, data.Length);
            return data;
        }

        static Color Frame(AnimatedPicture a, int i, int x, int y)
        {
            // ToStream(i) gives frame i as an image stream; it is decoded to read a single pixel.
            using (Bitmap b = new Bitmap(a.ToStream(i)))
                return b.GetPixel(x, y);
        }

        [Fact]
        public void AnimatedPicturesDecodeToTheirFrames()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each list holds the chunks of an ordinary PNG; red[0] is its header chunk, reused as
            // the animation's 8×8 header.
            List<byte[]> red = Chunks(Solid(8, 8, Color.Red)), blue = Chunks(Solid(4, 4, Color.Blue));
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

            // APNG: the red frame, then the blue one over its corner at (2, 2), 250 ms each.
            byte[] fctl0 = Join(Int(0), Int(8), Int(8), Int(0), Int(0), new byte[] { 0, 1, 0, 4, 0, 0 });
            // fcTL fields: sequence number, width, height, x and y offsets, then a delay of 1/4
            // second as numerator and denominator, then dispose and blend bytes.
            byte[] fctl1 = Join(Int(1), Int(4), Int(4), Int(2), Int(2), new byte[] { 0, 1, 0, 4, 0, 0 });
            // acTL declares two frames and 0 plays. The blue data goes in fdAT behind sequence
            // number 2, after the two fcTL numbers 0 and 1.
            File.WriteAllBytes(Path.Combine(dir, "a.png"), Join(signature, red[0], Chunk("acTL", Join(Int(2), Int(0))),
                Chunk("fcTL", fctl0), Chunk("IDAT", Data(red)), Chunk("fcTL", fctl1), Chunk("fdAT", Join(Int(2), Data(blue))), Chunk("IEND", new byte[0])));
            ThrottleLibrary.Imaging.APNG.APNG apng = new ThrottleLibrary.Imaging.APNG.APNG();
            apng.Load(Path.Combine(dir, "a.png"));
            Assert.Equal(2, apng.NumEmbeddedPNG);
            Assert.Equal(250, apng.fps);
            // (3, 3) is outside the blue 4×4 at (2, 2) in the first frame, inside it in the
            // second.
            Assert.Equal(Color.Red.ToArgb(), Frame(apng, 0, 3, 3).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Frame(apng, 1, 3, 3).ToArgb());
            // The second frame keeps the red first frame where blue does not cover it.
            Assert.Equal(Color.Red.ToArgb(), Frame(apng, 1, 0, 0).ToArgb());

            // MNG: 8x8 at 4 ticks a second, the red image, then the blue one at (4, 4).
            byte[] mhdr = Join(Int(8), Int(8), Int(4), Int(0), Int(2), Int(2), Int(0));
            // The MNG signature is followed by the header and then the two PNG streams as they
            // are.
            List<byte> mng = new List<byte>(new byte[] { 138, 77, 78, 71, 13, 10, 26, 10 });
            mng.AddRange(Chunk("MHDR", mhdr));
            foreach (byte[] c in red) mng.AddRange(c);
            // DEFI places object 1 at (4, 4), so the blue image covers 4 to 7 on both axes.
            mng.AddRange(Chunk("DEFI", Join(new byte[] { 0, 1, 0, 0 }, Int(4), Int(4))));
            foreach (byte[] c in blue) mng.AddRange(c);
            mng.AddRange(Chunk("MEND", new byte[0]));
            File.WriteAllBytes(Path.Combine(dir, "a.mng"), mng.ToArray());
            ThrottleLibrary.Imaging.MNG.MNG m = new ThrottleLibrary.Imaging.MNG.MNG();
            m.Load(Path.Combine(dir, "a.mng"));
            Assert.Equal(2, m.NumEmbeddedPNG);
            // Four ticks a second give 250 per frame, the same value as the APNG's quarter-second
            // delay.
            Assert.Equal(250, m.fps);
            Assert.Equal(Color.Blue.ToArgb(), Frame(m, 1, 5, 5).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Frame(m, 1, 1, 1).ToArgb());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CacheSharesAnImageAndDerivesResizedOnes()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            Solid(20, 10, Color.Green).Save(file, ImageFormat.Png);
            ThrottleImage a = ImageFactory.GetInstance(file);
            ThrottleImage b = ImageFactory.GetInstance(file);
            // Asking twice for the same file returns the same object, so both variables share one
            // image.
            Assert.Same(a, b);
            ThrottleImage small = ImageFactory.GetSizedInstanceFrom(a, 4, 2);
            Assert.Equal(new Size(4, 2), new Size(small.Width, small.Height));
            // The resized copy is cached too, keyed by its source and size.
            Assert.Same(small, ImageFactory.GetSizedInstanceFrom(a, 4, 2));
            Assert.Equal(Color.Green.ToArgb(), small.Bitmap.GetPixel(1, 1).ToArgb());
            // One user giving it back leaves it to the other.
            a.Dispose();
            Assert.NotNull(b.Bitmap);
            b.Dispose();
            Assert.Null(b.Bitmap);
            // Recover loads the bitmap again after the last Dispose.
            b.Recover();
            Assert.Equal(20, b.Bitmap.Width);
            File.Delete(file);
        }

        [Fact]
        public void TextSizesItselfAndWrapsWithinItsWidth()
        {
            // Left with its default autosizing, so its size follows its text.
            ThrottleLibrary.model.inst.Text fit = new ThrottleLibrary.model.inst.Text();
            fit.Value = "Measured";
            ThrottleLibrary.model.inst.Text wrapped = new ThrottleLibrary.model.inst.Text();
            // Both autosizes are off, so the text is held to 40 wide and has to wrap.
            wrapped.AutosizeWidth = false;
            wrapped.AutosizeHeight = false;
            wrapped.Resize(40, 100);
            wrapped.TextColor = new SolidBrush(Color.White);
            wrapped.Value = "one two three four";
            ThrottleLibrary.model.inst.Page page = new ThrottleLibrary.model.inst.Page();
            // FullUpdate is set so the whole page is drawn on each Render.
            page.FullUpdate = true;
            page.Resize(200, 200);
            page.Add(fit);
            page.Add(wrapped);
            page.DoLoad();
            Bitmap b = Solid(200, 200, Color.Black);
            using (TLGraphics g = new TLGraphics(Graphics.FromImage(b)))
            {
                // The first render paints.
                using (Graphics plain = Graphics.FromImage(b))
                    Assert.False(page.Render(g).IsEmpty(plain));
                page.Invalidate();
                Assert.NotNull(page.Render(g));
                SizeF size = g.MeasureString("Measured", fit.TextFont);
                // The size is the measured string size truncated to whole pixels.
                Assert.Equal((int)size.Width, fit.Width);
                Assert.Equal((int)size.Height, fit.Height);
                // A new font is measured again at the next paint.
                fit.TextFont = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Regular);
                page.Invalidate();
                page.Render(g);
                Assert.Equal((int)g.MeasureString("Measured", fit.TextFont).Width, fit.Width);
            }
            int lines = 0;
            bool ink = false;
            // Scans the wrapped text's 40×100 area a row at a time; each switch from a blank row
            // to an inked row starts a new line of text.
            for (int y = 0; y < 100; y++)
            {
                bool row = false;
                for (int x = 0; x < 40; x++) row |= b.GetPixel(x, y).R > 128;
                if (row && !ink) lines++;
                ink = row;
            }
            // Four words in 40 pixels should wrap to at least three lines.
            Assert.True(lines >= 3, lines + " lines");
        }
    }
}
