/*
 * Managed layouts of DirectDraw structures for interop. DDPIXELFORMAT adds read-only aliases for
 * fields that several pixel formats share, DDBLTFX precomputes its marshaled size, and tagRECT
 * converts from System.Drawing rectangles.
 */
namespace DirectDrawWrapper
{
    public struct DDPIXELFORMAT
    {
        public uint dwSize;
        public PixelFormatFlags dwFlags;
        public uint dwFourCC;
        public uint dwRGBBitCount; // YUV, Zbuffer, or Alpha bit count
        public uint dwRBitMask;
        public uint dwGBitMask;
        public uint dwBBitMask;
        public uint dwRGBAlphaBitMask;

        #region Auliliary Property Accessors
        /// <summary>
        /// Each alias returns the same stored field as its RGB counterpart, so which meaning holds
        /// depends on the format flags the caller checks. None of them can be set on its own.
        /// </summary>
        public uint dwYUVBitCount
        {
            get { return dwRGBBitCount; }
        }
        public uint dwAlphaBitDepth
        {
            get { return dwRGBBitCount; }
        }
        public uint dwYBitMask
        {
            get { return dwRBitMask; }
        }
        public uint dwUBitMask
        {
            get { return dwGBitMask; }
        }
        public uint dwVBitMask
        {
            get { return dwBBitMask; }
        }
        #endregion
    }

    public struct DDBLTFX
    {
        public uint dwSize;
        public uint dwROP;
        public uint dwFillColor;
        public DDCOLORKEY ddckDestColorkey;
        public DDCOLORKEY ddckSrcColorkey;

        /// <summary>
        /// Computed once, when the type is first used, from the marshaled layout including both
        /// color keys; this is the byte count DirectDraw expects in dwSize.
        /// </summary>
        public static readonly uint Size = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DDBLTFX));
    }

    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public tagRECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Rectangle.Right and Bottom are X+Width and Y+Height, so Rectangle(10, 20, 30, 40)
        /// becomes left 10, top 20, right 40, bottom 60.
        /// </summary>
        public static implicit operator tagRECT(System.Drawing.Rectangle value)
        {
            return new tagRECT() {bottom= value.Bottom, right= value.Right, top= value.Top, left= value.Left};
        }

    }

}
