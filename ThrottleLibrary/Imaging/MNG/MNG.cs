using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ThrottleLibrary.Imaging.MNG
{
    /// <summary>
    /// A MNG animation: each PNG image embedded in it (IHDR to IEND) is a frame, placed at the
    /// position its DEFI chunk gives. A frame shows for one tick (MHDR), or the delay of the last
    /// FRAM chunk.
    /// </summary>
    public class MNG : AnimatedPicture
    {
        public override void Load(string file)
        {
            List<Chunk> chunks = ReadChunks(File.ReadAllBytes(file));
            Bitmap canvas = null;
            int ticks = 1, delay = 1, x = 0, y = 0;
            byte[] ihdr = null;
            List<Chunk> before = new List<Chunk>();
            List<byte[]> data = new List<byte[]>();
            foreach (Chunk c in chunks)
            {
                switch (c.Type)
                {
                    case "MHDR":
                        canvas = new Bitmap(ReadInt(c.Data, 0), ReadInt(c.Data, 4));
                        ticks = Math.Max(1, ReadInt(c.Data, 8));
                        break;
                    case "DEFI":
                        if (c.Data.Length >= 12)
                        {
                            x = ReadInt(c.Data, 4);
                            y = ReadInt(c.Data, 8);
                        }
                        break;
                    case "FRAM":
                        int i = 1;
                        while (i < c.Data.Length && c.Data[i] != 0) i++;
                        // After the name: change delay, timeout, clip and sync id, then the
                        // delay itself when it changes.
                        if (i + 9 <= c.Data.Length && c.Data[i + 1] != 0)
                            delay = ReadInt(c.Data, i + 5);
                        break;
                    case "IHDR":
                        ihdr = c.Data;
                        before.Clear();
                        data.Clear();
                        break;
                    case "IDAT":
                        data.Add(c.Data);
                        break;
                    case "IEND":
                        if (ihdr != null && data.Count > 0)
                        {
                            if (canvas == null) canvas = new Bitmap(ReadInt(ihdr, 0), ReadInt(ihdr, 4));
                            using (Bitmap frame = Decode(ihdr, before, data))
                                AddFrame(canvas, frame, x, y, false);
                        }
                        ihdr = null;
                        break;
                    default:
                        if (ihdr != null && data.Count == 0) before.Add(c);
                        break;
                }
            }
            fps = Math.Max(1, delay * 1000 / ticks);
        }
    }
}
