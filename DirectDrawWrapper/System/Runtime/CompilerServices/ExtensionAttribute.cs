/*
 * Defines the attribute type the C# compiler needs to emit extension methods.
 */
using System;

namespace System.Runtime.CompilerServices
{
	public class ExtensionAttribute : Attribute { }
}
