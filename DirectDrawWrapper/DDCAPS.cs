namespace DirectDrawWrapper
{
	/// <summary>
	/// Capabilities of the driver or of the emulation layer. Field order is the native layout.
	/// </summary>
	public unsafe struct DDCAPS
	{
		public uint dwSize;
		public uint dwVidMemTotal;
		public uint dwVidMemFree;
		public uint dwVidMemStride;
		public DDSCAPS ddsCaps;
		public uint dwNumFourCCCodes;
		public PaletteCapsFlags dwPalCaps;
		public uint dwBltCaps;
		public uint dwCKeyCaps;
		public uint dwAlphaCaps;
		public fixed uint dwRops[8];
		public uint dwOverlayCaps;
		public uint dwMaxVisibleOverlays;
		public uint dwCurrVisibleOverlays;
		public uint dwAlignBoundarySrc;
		public uint dwAlignSizeSrc;
		public uint dwAlignBoundaryDest;
		public uint dwAlignSizeDest;
		public uint dwMinOverlayStretch;
		public uint dwMaxOverlayStretch;
		public uint dwMiscCaps;
	}
}
