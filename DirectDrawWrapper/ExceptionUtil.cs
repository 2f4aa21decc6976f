/*
 * Wraps a COM error code in a COMException whose message and HResult both carry that code.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectDrawWrapper
{
	internal static class ExceptionUtil
	{
		public static Exception Create(uint errorCode)
		{
			return new COMException("COM Exception : " + errorCode.ToString(), (int)errorCode);
		}
	}
}
