using System;

namespace DirectDrawWrapper
{
	/// <summary>
	/// Describes a surface; dwFlags tells which fields are valid. Field order is the native layout.
	/// </summary>
	public struct DDSURFACEDESC
	{
		public uint dwSize;
		public SurfaceDescFlags dwFlags;
		public uint dwHeight;
		public uint dwWidth;
		public int lPitch;
		public int lXPitch;
		public uint dwBackBufferCount;
		public uint dwRefreshRate;
		public IntPtr lpSurface;
		public DDCOLORKEY ddckCKDestOverlay;
		public DDCOLORKEY ddckCKDestBlt;
		public DDCOLORKEY ddckCKSrcOverlay;
		public DDCOLORKEY ddckCKSrcBlt;
		public DDPIXELFORMAT ddpfPixelFormat;
		public DDSCAPS ddsCaps;
		public uint dwSurfaceSize;
	}
}
