/*
 * Holds an animation as a list of finished PNG files, one per frame, plus the chunk helpers
 * subclasses build it with. A subclass's Load splits its file with ReadChunks, rebuilds each
 * embedded image into a standalone PNG with Decode and passes it to AddFrame. AddFrame composites
 * it onto a canvas that persists between frames and stores a PNG snapshot of that canvas. ToStream
 * hands a frame back as a stream, and WriteChunk with Crc writes the chunk layout Decode needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ThrottleLibrary.Imaging
{
    /// <summary>
    /// An animation read from a file: its frames, each a whole picture as a PNG stream of its
    /// own, and fps, the milliseconds each frame shows.
    /// </summary>
    public abstract class AnimatedPicture
    {
        public int fps = 100;
        /// <summary>
        /// Each entry is the whole byte content of one PNG file written by AddFrame, so any frame
        /// decodes on its own.
        /// </summary>
        protected List<byte[]> frames = new List<byte[]>();

        public int NumEmbeddedPNG { get { return frames.Count; } }

        public MemoryStream ToStream(int frame)
        {
            byte[] png = frames[frame];
            // Each call gives a new read-only stream over the stored array; an index outside 0 to
            // NumEmbeddedPNG - 1 throws.
            return new MemoryStream(png, 0, png.Length, false, true);
        }

        public abstract void Load(string file);

        protected class Chunk
        {
            public string Type;
            public byte[] Data;
        }

        /// <summary>
        /// The chunks that follow an 8-byte signature.
        /// </summary>
        protected static List<Chunk> ReadChunks(byte[] file)
        {
            List<Chunk> chunks = new List<Chunk>();
            // A chunk is 4 length bytes, 4 type bytes, the data and 4 CRC bytes, hence 12; a chunk
            // of length 13 starting at 8 puts the next one at 33.
            int pos = 8;
            while (pos + 12 <= file.Length)
            {
                int length = ReadInt(file, pos);
                Chunk c = new Chunk();
                c.Type = System.Text.Encoding.ASCII.GetString(file, pos + 4, 4);
                c.Data = new byte[length];
                // The stored CRC is skipped, not checked.
                Array.Copy(file, pos + 8, c.Data, 0, length);
                chunks.Add(c);
                pos += 12 + length;
            }
            return chunks;
        }

        protected static int ReadInt(byte[] b, int pos)
        {
            // Big-endian: the bytes 0, 0, 1, 44 give 300.
            return (b[pos] << 24) | (b[pos + 1] << 16) | (b[pos + 2] << 8) | b[pos + 3];
        }

        protected static short ReadShort(byte[] b, int pos)
        {
            return (short)((b[pos] << 8) | b[pos + 1]);
        }

        private static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        /// <summary>
        /// Filled on the first Crc call and reused by every later one.
        /// </summary>
        private static uint[] crcTable;

        private static uint Crc(byte[] type, byte[] data)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            // The CRC-32 covers the type and the data but not the length, as the PNG chunk layout
            // requires.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in type) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }

        private static void WriteInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        protected static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteInt(s, Crc(t, data));
        }

        /// <summary>
        /// A PNG file of the header, the chunks that go before the image data, and the image data.
        /// </summary>
        protected static Bitmap Decode(byte[] ihdr, List<Chunk> before, List<byte[]> data)
        {
            MemoryStream png = new MemoryStream();
            png.Write(signature, 0, 8);
            WriteChunk(png, "IHDR", ihdr);
            foreach (Chunk c in before) WriteChunk(png, c.Type, c.Data);
            foreach (byte[] d in data) WriteChunk(png, "IDAT", d);
            WriteChunk(png, "IEND", new byte[0]);
            // Rewound so the Bitmap reads from the signature.
            png.Position = 0;
            // GDI+ needs the stream to stay alive for a Bitmap loaded from it, so a copy is
            // returned and the stream-backed bitmap is disposed.
            using (Bitmap b = new Bitmap(png))
                return new Bitmap(b);
        }

        /// <summary>
        /// Draws a frame on the canvas at (x, y), over what is there or in its place, and keeps
        /// the canvas as the next frame.
        /// </summary>
        protected void AddFrame(Bitmap canvas, Bitmap frame, int x, int y, bool replace)
        {
            using (Graphics g = Graphics.FromImage(canvas))
            {
                if (replace)
                {
                    // The clip limits Clear to the frame's rectangle, wiping only what earlier
                    // frames left there.
                    g.SetClip(new Rectangle(x, y, frame.Width, frame.Height));
                    g.Clear(Color.Transparent);
                    g.ResetClip();
                }
                g.DrawImage(frame, x, y, frame.Width, frame.Height);
            }
            MemoryStream png = new MemoryStream();
            // The canvas keeps its pixels after the save, so the next frame is drawn over this
            // one.
            canvas.Save(png, ImageFormat.Png);
            frames.Add(png.ToArray());
        }
    }
}
