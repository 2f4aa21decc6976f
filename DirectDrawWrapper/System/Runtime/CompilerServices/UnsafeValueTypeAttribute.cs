using System;

// These are workarounds for the CF 2.0 missing unsafe types
namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// The compiler tags structs that hold fixed buffers with an attribute of this name.
	/// </summary>
	public class UnsafeValueTypeAttribute : System.Attribute
	{
	}
}
