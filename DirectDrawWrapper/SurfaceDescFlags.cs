/*
 * Surface description field bits as uint; each member is one distinct bit, so several combine with
 * | even though the enum has no Flags attribute.
 */
namespace DirectDrawWrapper
{
	public enum SurfaceDescFlags : uint
	{
		CAPS = 0x00000001u,
		HEIGHT = 0x00000002u,
		WIDTH = 0x00000004u,
		PITCH = 0x00000008u,
		XPITCH = 0x00000010u,
		BACKBUFFERCOUNT = 0x00000020u,
		LPSURFACE = 0x00000800u,
		PIXELFORMAT = 0x00001000u,
		CKDESTOVERLAY = 0x00002000u,
		CKDESTBLT = 0x00004000u,
		CKSRCOVERLAY = 0x00008000u,
		CKSRCBLT = 0x00010000u,
		REFRESHRATE = 0x00040000u,
		SURFACESIZE = 0x00080000u
	}
}
