/*
 * Mirrors a native image description field for field. Sequential layout keeps the declared order
 * so it can marshal to native code.
 */
using System;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfo
    {
        public Guid RawDataFormat;
        public int PixelFormat;
        public uint Width;
        public uint Height;
        public uint TileWidth;
        public uint TileHeight;
        public double Xdpi;
        public double Ydpi;
        public uint Flags;
    }
}
