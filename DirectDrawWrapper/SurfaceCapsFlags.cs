/*
 * Surface capability bits marked Flags, each member a distinct single bit, so members combine with
 * | and ToString lists the names set.
 */
using System;

namespace DirectDrawWrapper
{
	[Flags]
	public enum SurfaceCapsFlags : uint
	{
		ALPHA = 0x00000001u,
		BACKBUFFER = 0x00000002u,
		FLIP = 0x00000004u,
		FRONTBUFFER = 0x00000008u,
		OVERLAY = 0x00000010u,
		PALETTE = 0x00000020u,
		PRIMARYSURFACE = 0x00000040u,
		SYSTEMMEMORY = 0x00000080u,
		VIDEOMEMORY = 0x00000100u,
		WRITEONLY = 0x00000200u,
		READONLY = 0x00000800u,
		NOTUSERLOCKABLE = 0x00002000u,
		DYNAMIC = 0x00004000u
	}
}
