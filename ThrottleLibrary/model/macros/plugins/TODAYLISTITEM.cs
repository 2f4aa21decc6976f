using System;

namespace ThrottleLibrary.model.macros.plugins
{
    /// <summary>
    /// A Today screen item, laid out as the phone's shell keeps it.
    /// </summary>
    public unsafe struct TODAYLISTITEM
    {
        public fixed char szName[32];
        public int tlit;
        public uint dwOrder;
        public uint cyp;
        public int fEnabled;
        public int fOptions;
        public uint grfFlags;
        public fixed char szDLLPath[260];
        public IntPtr hinstDLL;
        public IntPtr hwndCustom;
        public int fSizeOnDraw;
        public IntPtr prgbCachedData;
        public uint cbCachedData;
    }
}
