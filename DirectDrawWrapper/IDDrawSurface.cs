/*
 * Gives managed code the methods of a DirectDraw surface: blitting, flipping, locking, DC access,
 * color keys, clippers and overlays. Methods are called by position, so the declaration order
 * after IUnknown's slots decides which native function each call reaches. Adding, removing or
 * reordering a member would shift every later slot and send calls to the wrong function.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectDrawWrapper
{
	/// <summary>
	/// A DirectDraw surface of Windows CE. As with IDirectDraw, every vtable slot is declared in
	/// native order.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("0b0e83e4-f37f-11d2-8b15-00c04f689292")]
	public interface IDDrawSurface
	{
		uint AddOverlayDirtyRect (ref tagRECT lpRect);
		uint Blt (ref tagRECT lpDestRect, IDDrawSurface lpDDSrcSurface, ref tagRECT lpSrcRect, BltFlags dwFlags, IntPtr lpDDBltFx);
		uint EnumAttachedSurfaces (IntPtr lpContext, IntPtr lpEnumSurfacesCallback);
		uint EnumOverlayZOrders (uint dwFlags, IntPtr lpContext, IntPtr lpfnCallback);
		uint Flip (IntPtr lpDDSurfaceTargetOverride, FlipFlags dwFlags);
		uint GetBltStatus (BltStatusFlags dwFlags);
		uint GetCaps (out DDSCAPS lpDDSCaps);
		uint GetClipper (out IDirectDrawClipper lplpDDClipper);
		uint GetColorKey (ColorKeyFlags dwFlags, out DDCOLORKEY lpDDColorKey);
		uint GetDC (out IntPtr lphDC);
		uint GetFlipStatus (FlipStatusFlags dwFlags);
		uint GetOverlayPosition (out int lplX, out int lplY);
		uint GetPalette (out IntPtr lplpDDPalette);
		uint GetPixelFormat (out DDPIXELFORMAT lpDDPixelFormat);
		uint GetSurfaceDesc (ref DDSURFACEDESC lpDDSurfaceDesc);
		uint IsLost ();
		/// <summary>
		/// The rectangle is a raw pointer, so IntPtr.Zero asks for the whole surface; the
		/// description structure passed by reference is filled with the locked surface's layout and
		/// memory pointer.
		/// </summary>
		uint Lock (IntPtr lpDestRect, ref DDSURFACEDESC lpDDSurfaceDesc, LockFlags dwFlags, IntPtr hEvent);
		uint ReleaseDC (IntPtr hDC);
		uint Restore ();
		uint SetClipper (IDirectDrawClipper lpDDClipper);
		uint SetColorKey (ColorKeyFlags dwFlags, ref DDCOLORKEY lpDDColorKey);
		uint SetOverlayPosition (int lX, int lY);
		uint SetPalette (IntPtr lpDDPalette);
		/// <summary>
		/// Unlock takes the same kind of rectangle pointer as Lock, so a whole-surface lock is
		/// released with IntPtr.Zero.
		/// </summary>
		uint Unlock (IntPtr lpRect);
		uint UpdateOverlay (IntPtr lpSrcRect, IDDrawSurface lpDDDestSurface, IntPtr lpDestRect, UpdateOverlayFlags dwFlags, ref DDOVERLAYFX lpDDOverlayFx);
		uint UpdateOverlayZOrder (ZOrderUpdateFlags dwFlags, IDDrawSurface lpDDSReference);
		uint GetDDInterface (out IDirectDraw lplpDD);
		/// <summary>
		/// AlphaBlt occupies the last slot; any further member can only be appended after it.
		/// </summary>
		uint AlphaBlt (ref tagRECT lpDestRect, IDDrawSurface lpDDSrcSurface, ref tagRECT lpSrcRect, AlphaBltFlags dwFlags, ref DDALPHABLTFX lpDDAlphaBltFX);
	}
}
