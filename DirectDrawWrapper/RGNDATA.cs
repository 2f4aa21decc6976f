using System;
using System.Runtime.InteropServices;

namespace DirectDrawWrapper
{
	public struct RGNDATA
	{
		public RGNDATAHEADER rdh;

		/// <summary>
		/// A one-byte placeholder marking where the region's rectangle data begins after the
		/// header.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[System.Runtime.CompilerServices.UnsafeValueType]
		unsafe public struct i
		{
			public byte FixedElementField;
		}
		
		// Used to extend the length of the structure.
		public i Buffer;
	}
}
