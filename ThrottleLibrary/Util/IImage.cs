using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// An image of the Windows CE imaging library. Methods map to vtable slots in declared order.
    /// </summary>
    [ComImport, Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImage
    {
        uint GetPhysicalDimension(out Size size);
        uint GetImageInfo(out ImageInfo info);
        uint SetImageFlags(uint flags);
        uint Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr srcRect);
        uint PushIntoSink(IntPtr sink);
        uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage);
    }
}
