/*
 * Gives managed code the entry points of the DirectDraw object. CreateSurface and CreateClipper
 * hand back IDDrawSurface and IDirectDrawClipper wrappers. SetCooperativeLevel binds the object to
 * a window handle. The Get methods fill structures or values supplied by the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectDrawWrapper
{
	/// <summary>
	/// The DirectDraw object of Windows CE. Methods map to vtable slots in declared order, so every
	/// slot is declared; those this library does not call take raw pointers.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("9c59509a-39bd-11d1-8c4a-00c04fd930c5")]
	public interface IDirectDraw
	{
		uint CreateClipper (uint dwFlags, out IDirectDrawClipper lplpDDClipper, IntPtr pUnkOuter);
		uint CreatePalette (uint dwFlags, IntPtr lpColorTable, out IntPtr lplpDDPalette, IntPtr pUnkOuter);
		/// <summary>
		/// The description is passed by reference and must have its size and flag fields set before
		/// the call; the new surface comes back as a wrapper in lplpDDSurface.
		/// </summary>
		uint CreateSurface (ref DDSURFACEDESC lpDDSurfaceDesc, out IDDrawSurface lplpDDSurface, IntPtr pUnkOuter);
		uint EnumDisplayModes (uint dwFlags, IntPtr lpDDSurfaceDesc, IntPtr lpContext, IntPtr lpEnumModesCallback);
		uint EnumSurfaces (uint dwFlags, IntPtr lpDDSD, IntPtr lpContext, IntPtr lpEnumSurfacesCallback);
		uint FlipToGDISurface ();
		/// <summary>
		/// The first structure receives the driver's capabilities and the second the emulation
		/// layer's.
		/// </summary>
		uint GetCaps (out DDCAPS lpDDDriverCaps, out DDCAPS lpDDHELCaps);
		uint GetDisplayMode (ref DDSURFACEDESC lpDDSurfaceDesc);
		uint GetFourCCCodes (ref uint lpNumCodes, IntPtr lpCodes);
		uint GetGDISurface (out IDDrawSurface lplpGDIDDSurface);
		uint GetMonitorFrequency (out uint lpdwFrequency);
		uint GetScanLine (out uint lpdwScanLine);
		uint GetVerticalBlankStatus (out int lpbIsInVB);
		uint RestoreDisplayMode ();
		/// <summary>
		/// hWnd is a raw window handle; the example program passes Normal through
		/// DirectDrawGraphics.
		/// </summary>
		uint SetCooperativeLevel (IntPtr hWnd, CooperativeFlags dwFlags);
		uint SetDisplayMode (uint dwWidth, uint dwHeight, uint dwBPP, uint dwRefreshRate, uint dwFlags);
		uint WaitForVerticalBlank (uint dwFlags, IntPtr hEvent);
		uint GetAvailableVidMem (ref DDSCAPS lpDDSCaps, out uint lpdwTotal, out uint lpdwFree);
		uint GetSurfaceFromDC (IntPtr hdc, out IDDrawSurface lpDDS);
		uint RestoreAllSurfaces ();
		uint TestCooperativeLevel ();
		uint GetDeviceIdentifier (out DDDEVICEIDENTIFIER lpdddi, uint dwFlags);
	}
}
