/*
 * A uint count paired with a native pointer, both fields private.
 */
using System;


namespace PocketOutlook
{
    public struct CEBLOB
    {
        private uint dwCount;
        private IntPtr lpb;
    }
}
