/*
 * Decodes a PNG or animated PNG into frames. Load reads every chunk and keeps IHDR for the canvas
 * size. Ancillary chunks that come before any image data are collected in before. IDAT or fdAT
 * payloads are gathered until the next fcTL or IEND. Flush then decodes them with a header patched
 * to the frame's size and composites the frame onto a shared canvas through AddFrame. Flush
 * returns the canvas for the next frame, which is a saved copy when disposal restores the previous
 * state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ThrottleLibrary.Imaging.APNG
{
    /// <summary>
    /// An animated PNG: the frames its fcTL chunks describe, with their offsets, blending and
    /// disposal; a plain PNG is one frame.
    /// </summary>
    public class APNG : AnimatedPicture
    {
        /// <summary>
        /// With an acTL chunk, image data before the first fcTL is only the picture shown by
        /// programs that do not animate.
        /// </summary>
        private bool animated;

        public override void Load(string file)
        {
            List<Chunk> chunks = ReadChunks(File.ReadAllBytes(file));
            byte[] ihdr = null;
            List<Chunk> before = new List<Chunk>();
            Bitmap canvas = null;
            byte[] fctl = null;
            List<byte[]> data = new List<byte[]>();
            bool first = true;
            foreach (Chunk c in chunks)
            {
                switch (c.Type)
                {
                    case "IHDR":
                        ihdr = c.Data;
                        // IHDR starts with width and height as 4-byte integers at offsets 0 and 4,
                        // and the canvas takes that size.
                        canvas = new Bitmap(ReadInt(ihdr, 0), ReadInt(ihdr, 4));
                        break;
                    case "acTL":
                        animated = true;
                        break;
                    case "fcTL":
                        // Data gathered under the previous fcTL becomes its frame before this fcTL
                        // replaces it.
                        canvas = Flush(ihdr, before, canvas, fctl, data);
                        fctl = c.Data;
                        if (first)
                        {
                            // The delay fraction is read at offsets 20 and 22, and fps is set to
                            // num*1000/den, with den 0 taken as 100 and the result at least 1.
                            // Example: 1/10 gives 100. Only the first fcTL sets it.
                            int num = ReadShort(fctl, 20), den = ReadShort(fctl, 22);
                            fps = Math.Max(1, num * 1000 / (den == 0 ? 100 : den));
                            first = false;
                        }
                        break;
                    case "IDAT":
                        data.Add(c.Data);
                        break;
                    case "fdAT":
                        // fdAT begins with a 4-byte sequence number; dropping it leaves data that
                        // decodes like IDAT.
                        byte[] d = new byte[c.Data.Length - 4];
                        Array.Copy(c.Data, 4, d, 0, d.Length);
                        data.Add(d);
                        break;
                    case "IEND":
                        canvas = Flush(ihdr, before, canvas, fctl, data);
                        break;
                    default:
                        // Only chunks seen before any image data and before the first fcTL are
                        // kept, to be passed to every frame's decode.
                        if (data.Count == 0 && fctl == null) before.Add(c);
                        break;
                }
            }
        }

        /// <summary>
        /// Makes the frame of the image data read so far, if it belongs to one.
        /// </summary>
        private Bitmap Flush(byte[] ihdr, List<Chunk> before, Bitmap canvas, byte[] fctl, List<byte[]> data)
        {
            // With nothing gathered there is no frame, as with an fcTL right after IHDR.
            if (data.Count == 0) return canvas;
            byte[] header = (byte[])ihdr.Clone();
            int x = 0, y = 0, dispose = 0;
            bool replace = false;
            if (fctl != null)
            {
                // fcTL's width and height at offsets 4 and 8 replace IHDR's, so the frame decodes
                // at its own size. Offsets 12 and 16 place the frame, byte 24 is the disposal mode
                // and byte 25 the blending mode, where 0 means replace.
                Array.Copy(fctl, 4, header, 0, 8);
                x = ReadInt(fctl, 12);
                y = ReadInt(fctl, 16);
                dispose = fctl[24];
                replace = fctl[25] == 0;
            }
            else if (animated)
            {
                // The gathered image data is discarded here instead of being drawn.
                data.Clear();
                return canvas;
            }
            // For disposal 2 the canvas is copied before drawing, and that copy is returned for
            // the next frame while the drawn canvas is disposed.
            Bitmap previous = dispose == 2 ? new Bitmap(canvas) : null;
            using (Bitmap frame = Decode(header, before, data))
            {
                AddFrame(canvas, frame, x, y, replace);
                // Disposal 1 clears only the frame's own rectangle to transparent, after the frame
                // has been added.
                if (dispose == 1)
                    using (Graphics g = Graphics.FromImage(canvas))
                    {
                        g.SetClip(new Rectangle(x, y, frame.Width, frame.Height));
                        g.Clear(Color.Transparent);
                    }
            }
            data.Clear();
            if (previous != null)
            {
                canvas.Dispose();
                return previous;
            }
            return canvas;
        }
    }
}
