/*
 * Declares the managed interop surface for DirectDraw: flag enums, status codes, native structs,
 * callback delegates, two COM interfaces and P/Invoke entry points. Most flag enums hold distinct
 * bits that combine with | into a dwFlags argument. Native calls return a uint status whose values
 * ErrorCodes names. Structs rely on C#'s default sequential layout to match native memory, so
 * field order and types must stay as written. Device and clipper creation go straight to
 * ddraw.dll, while Flip and Fill go to a separate unmanaged helper that takes raw surface
 * pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectDrawWrapper
{
	/// <summary>
	/// Each member is one bit: 2 &lt;&lt; 24 is 1 &lt;&lt; 25 and 2 &lt;&lt; 19 is 1 &lt;&lt; 20,
	/// and WAITVSYNC is bit 0, so members OR together without overlapping.
	/// </summary>
	public enum AlphaBltFlags : int
	{
		NOBLEND = 2 << 24,
		COLORFILL = 2 << 19,
		ALPHADESTNEG = 2 << 1,
		ALPHASRCNEG = 2 << 6,
		WAITNOTBUSY = 2 << 23,
		WAITVSYNC = 1
	}

	/// <summary>
	/// None is zero and the rest are the bits 1, 2 and 4, so a test like (mode &amp; Hardware) != 0
	/// never matches None.
	/// </summary>
	public enum BackbufferMode : int
	{
		None = 0,
		Any = 1,
		Hardware = 1 << 1,
		Software = 1 << 2
	}

	/// <summary>
	/// 2 &lt;&lt; n equals 1 &lt;&lt; (n + 1); for example DDBLT_COLORFILL = 2 &lt;&lt; 9 = 1024.
	/// No two members share a bit.
	/// </summary>
	public enum BltFlags : int
	{
		DDBLT_COLORFILL = 2 << 9,
		DDBLT_KEYDEST = 2 << 12,
		DDBLT_KEYDESTOVERRIDE = 2 << 13,
		DDBLT_KEYSRC = 2 << 14,
		DDBLT_KEYSRCOVERRIDE = 2 << 15,
		DDBLT_ROP = 2 << 16,
		DDBLT_WAITNOTBUSY = 2 << 23,
		DDBLT_WAITVSYNC = 1
	}

	public enum BltStatusFlags : int
	{
		CANBLT = 1,
		ISBLTDONE = 1 << 1
	}

	public enum ColorControlFlags : int
	{
		BRIGHTNESS = 1,
		CONTRAST = 1 << 1,
		HUE = 1 << 2,
		SATURATION = 1 << 3,
		SHARPNESS = 1 << 4,
		GAMMA = 1 << 5,
		COLORENABLE = 1 << 6
	}

	public enum ColorKeyFlags : int
	{
		COLORSPACE = 1,
		DESTBLT = 1 << 1,
		DESTOVERLAY = 1 << 2,
		SRCBLT = 1 << 3,
		SRCOVERLAY = 1 << 4
	}

	/// <summary>
	/// Cancel is zero, so default(ContinueEnumationFlags) is Cancel.
	/// </summary>
	public enum ContinueEnumationFlags : int
	{
		Cancel = 0,
		Ok = 1
	}

	public enum CooperativeFlags : uint
	{
		Normal = 0,
		Fullscreen = 1
	}

	public enum CreatePaletteFlags : int
	{
		PRIMARYSURFACE = 16,
		ALPHA = 1024
	}

	/// <summary>
	/// DDARGB is nested by value, so its four bytes sit inline between dwSize and dwFillColor.
	/// </summary>
	public struct DDALPHABLTFX
	{
		public uint dwSize;
		public DDARGB ddargbScaleFactors;
		public uint dwFillColor;
	}

	/// <summary>
	/// Field order fixes the memory byte order as blue, green, red, alpha; read as a little-endian
	/// uint, alpha lands in the top byte.
	/// </summary>
	public struct DDARGB
	{
		byte blue;
		byte green;
		byte red;
		byte alpha;
	}

	public struct DDCOLORKEY
	{
		public uint dwColorSpaceLowValue;
		public uint dwColorSpaceHighValue;
	}

	/// <summary>
	/// Each fixed char buffer holds 512 UTF-16 chars (1024 bytes) inline, so the struct has a
	/// constant size and its buffers are reachable only from unsafe code.
	/// </summary>
	public unsafe struct DDDEVICEIDENTIFIER
	{
		public fixed char szDriver[512];
		public fixed char szDescription[512];
		public ulong liDriverVersion;
		public uint dwVendorId;
		public uint dwDeviceId;
		public uint dwSubSysId;
		public uint dwRevision;
		public Guid guidDeviceIdentifier;
	}

	/// <summary>
	/// DirectDrawEnumerateEx takes the callback as an IntPtr, so an instance must be converted to a
	/// function pointer and kept referenced while native code may call it. Both strings marshal as
	/// UTF-16.
	/// </summary>
	delegate uint DDEnumCallbackEx (IntPtr lpGUID, [MarshalAs (UnmanagedType.LPWStr)] string lpDriverDescription, [MarshalAs (UnmanagedType.LPWStr)] string lpDriverName, IntPtr lpContext, IntPtr hm);

	/// <summary>
	/// Three inline 256-entry ushort tables of 512 bytes each, in the order red, green, blue;
	/// passed by ref through IDirectDrawGammaControl.
	/// </summary>
	public unsafe struct DDGAMMARAMP
	{
		public fixed ushort red[256];
		public fixed ushort green[256];
		public fixed ushort blue[256];
	}

	public struct DDOVERLAYFX
	{
		public uint dwSize;
		public uint dwAlphaConstBitDepth;
		public uint dwAlphaConst;
		public DDCOLORKEY dckDestColorkey;
		public DDCOLORKEY dckSrcColorkey;
	}

	public struct DDSCAPS
	{
		public SurfaceCapsFlags dwCaps;
	}

	public enum DirectDrawEnumFlag : int
	{
		ATTACHEDSECONDARYDEVICES = 1,
		DETACHEDSECONDARYDEVICES = 1 << 1
	}

	delegate uint EnumModesCallback (ref DDSURFACEDESC desc, IntPtr lpContext);

	delegate uint EnumSurfacesCallback (
		IDDrawSurface lpDDSurface,
		ref DDSURFACEDESC lpDDSurfaceDesc,
		IntPtr lpContent);

	/// <summary>
	/// Declared over uint because failure codes set the top bit: 0x88760028 exceeds int.MaxValue.
	/// DD_OK is 0.
	/// </summary>
	public enum ErrorCodes : uint
	{
		DD_OK = 0,
		DDERR_GENERIC = 0x80004005,
		INVALIDPARAMS = 0x80070057,
		UNSUPPORTED = 0x80004001,
		OUTOFMEMORY = 0x8007000e,

		CURRENTLYNOTAVAIL = 0x88760028,
		HEIGHTALIGN = 0x8876005A,
		INCOMPATIBLEPRIMARY = 0x8876005F,
		INVALIDCAPS = 0x88760064,
		INVALIDCLIPLIST = 0x8876006e,
		INVALIDMODE = 0x88760078,
		INVALIDOBJECT = 0x88760082,
		INVALIDPIXELFORMAT = 0x88760091,
		INVALIDRECT = 0x88760096,
		LOCKEDSURFACES = 0x887600a0,
		NOCLIPLIST = 0x887600cd,
		NOALPHAHW = 0x887600b4,
		NOCOLORCONVHW = 0x887600d2,
		NOCOOPERATIVELEVELSET = 0x887600d4,
		NOCOLORKEYHW = 0x887600d7,
		NOFLIPHW = 0x887600e6,
		NOTFOUND = 0x887600ff,
		NOOVERLAYHW = 0x88760104,
		OVERLAPPINGRECTS = 0x8876010e,
		NORASTEROPHW = 0x88760118,
		NOSTRETCHHW = 0x88760136,
		NOVSYNCHW = 0x8876014F,
		NOZOVERLAYHW = 0x8876015e,
		OUTOFCAPS = 0x88760168,
		OUTOFVIDEOMEMORY = 0x8876017C,
		PALETTEBUSY = 0x88760183,
		COLORKEYNOTSET = 0x88760190,
		SURFACEBUSY = 0x887601AE,
		CANTLOCKSURFACE = 0x887601B3,
		SURFACELOST = 0x887601C2,
		TOOBIGHEIGHT = 0x887601D6,
		TOOBIGSIZE = 0x887601E0,
		TOOBIGWIDTH = 0x887601EA,
		UNSUPPORTEDFORMAT = 0x88760218,
		VERTICALBLANKINPROGRESS = 0x88760219,
		WASSTILLDRAWING = 0x8876021c,
		DIRECTDRAWALREADYCREATED = 0x88760232,
		PRIMARYSURFACEALREADYEXISTS = 0x88760234,
		REGIONTOOSMALL = 0x88760236,
		CLIPPERISUSINGHWND = 0x88760237,
		NOCLIPPERATTACHED = 0x88760238,
		NOPALETTEATTACHED = 0x8876023c,
		NOPALETTEHW = 0x8876023d,
		NOBLTHW = 0x8876023f,
		OVERLAYNOTVISIBLE = 0x88760241,
		NOOVERLAYDEST = 0x88760242,
		INVALIDPOSITION = 0x88760243,
		NOTAOVERLAYSURFACE = 0x88760244,
		EXCLUSIVEMODEALREADYSET = 0x88760245,
		NOTFLIPPABLE = 0x88760246,
		NOTLOCKED = 0x88760248,
		CANTCREATEDC = 0x88760249,
		NODC = 0x8876024A,
		WRONGMODE = 0x8876024b,
		IMPLICITLYCREATED = 0x8876024c,
		NOTPALETTIZED = 0x8876024d,
		DCALREADYCREATED = 0x8876026c,
		MOREDATA = 0x887602B2,
		VIDEONOTACTIVE = 0x887602b7,
		DEVICEDOESNTOWNSURFACE = 0x887602bb
	}

	/// <summary>
	/// The interval members are single bits from 1 &lt;&lt; 24 to 1 &lt;&lt; 26, clear of
	/// WAITVSYNC, EVEN, ODD and WAITNOTBUSY (1, 2, 4, 8).
	/// </summary>
	public enum FlipFlags : int
	{
		EVEN = 1 << 1,
		ODD = 1 << 2,
		INTERVAL1 = 2 << 23,
		INTERVAL2 = 2 << 24,
		INTERVAL4 = 2 << 25,
		WAITNOTBUSY = 1 << 3,
		WAITVSYNC = 1
	}

	public enum FlipStatusFlags : int
	{
		CANFLIP = 1,
		ISFLIPDONE = 1 << 1
	}

	/// <summary>
	/// With InterfaceIsIUnknown, each call goes to the vtable slot given by declaration order after
	/// the IUnknown methods. Reordering, inserting or removing a method here would call the wrong
	/// native function.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("6c14db85-a733-11ce-a521-0020af0be560")]
	public interface IDirectDrawClipper
	{
		uint GetClipList (tagRECT lpRect, ref RGNDATA lpClipList,
			ref uint lpdwSize);
		uint GetHWnd (ref IntPtr lpHwnd);
		uint IsClipListChanged (out bool lpbChanged);
		unsafe uint SetClipList (RGNDATA* lpClipList, uint dwFlags);
		uint SetHWnd (int item, IntPtr hwnd);
	}

	/// <summary>
	/// The same slot-order rule applies: GetGammaRamp comes before SetGammaRamp.
	/// </summary>
	[ComImport]
	[Guid("69c11c3e-b46b-11d1-ad7a-00c04fc29b4e")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IDirectDrawGammaControl
	{
		uint GetGammaRamp (ref DDGAMMARAMP lpGammaRamp);
		uint SetGammaRamp (ref DDGAMMARAMP lpGammaRamp);
	}

	public enum LockFlags : int
	{
		READONLY = 1,
		WRITEONLY = 1 << 1,
		DISCARD = 1 << 2,
		WAITNOTBUSY = 1 << 3
	}

	static class NativeMethods
	{
		[DllImport ("ddraw.dll")]
		public static extern uint DirectDrawCreate
		(
			IntPtr lpGUID,
			out IDirectDraw lplpDD,
			IntPtr pUnkOuter
		);

		[DllImport ("ddraw.dll")]
		public static extern uint DirectDrawCreateClipper
		(
			IntPtr lpGUID,
			out IDirectDrawClipper lplpDDClipper,
			IntPtr pUnkOuter
		);

		[DllImport ("ddraw.dll")]
		public static extern int DirectDrawEnumerateEx
		(
			IntPtr lpCallback,
			IntPtr lpContext,
			DirectDrawEnumFlag dwFlags
		);

		/// <summary>
		/// Flip and Fill take a raw surface pointer, so callers need an unsafe context and a
		/// pointer that stays valid for the whole call.
		/// </summary>
		[DllImport ("DirectDrawWrapperUnmanaged.dll")]
		public static extern unsafe uint Flip
		(
			void* surface,
			uint dwFlags
		);

		[DllImport ("DirectDrawWrapperUnmanaged.dll")]
		public static extern unsafe uint Fill
		(
			void* surface,
			uint color
		);

		/// <summary>
		/// coredll.dll is the Windows CE system library, so this binding resolves only on that
		/// platform.
		/// </summary>
		[DllImport ("coredll.dll")]
			public static extern IntPtr LoadLibrary (string libName);
	}
}
