/*
 * Keeps a native pointer from Memory.StringToHLocalUni. ToString reads it back as UTF-16, and Free
 * passes it to Memory.FreeHLocal.
 */
using System;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
  public struct StringPtr
  {
    public IntPtr szString;
    public StringPtr(string s)
    {
      szString = Memory.StringToHLocalUni(s);
    }

    public override string ToString()
    {
      return Marshal.PtrToStringUni(this.szString);
    }

    public void Free()
    {
      Memory.FreeHLocal(szString);
    }
  }
}
