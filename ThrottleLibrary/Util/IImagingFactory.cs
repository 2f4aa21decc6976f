/*
 * Gives managed code a typed view of the factory object that IImageWrapper creates. Every call
 * returns its status as a uint and hands its product back through an out parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The Windows CE imaging library's factory. Methods map to vtable slots in declared order;
    /// only CreateImageFromBuffer is used.
    /// </summary>
    [ComImport, Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImagingFactory
    {
        /// <summary>
        /// Methods that are never called must still be declared. Removing or reordering any of them
        /// would shift every later method onto the wrong native entry.
        /// </summary>
        uint CreateImageFromStream(IntPtr stream, out IImage image);
        uint CreateImageFromFile(string filename, out IImage image);
        /// <summary>
        /// Builds an IImage from bytes in memory. size is the byte count sent with buffer, and
        /// disposalFlag is passed through unchanged.
        /// </summary>
        uint CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image);
        uint CreateNewBitmap(uint width, uint height, int pixelFormat, out IntPtr bitmap);
        uint CreateBitmapFromImage(IImage image, uint width, uint height, int pixelFormat, int hints, out IntPtr bitmap);
        uint CreateBitmapFromBuffer(IntPtr bitmapData, IntPtr buffer, out IntPtr bitmap);
        uint CreateImageDecoder(IntPtr stream, int flags, out IntPtr decoder);
        uint CreateImageEncoderToStream(ref Guid clsid, IntPtr stream, out IntPtr encoder);
        uint CreateImageEncoderToFile(ref Guid clsid, string filename, out IntPtr encoder);
        uint GetInstalledDecoders(out uint count, out IntPtr decoders);
        uint GetInstalledEncoders(out uint count, out IntPtr encoders);
        uint InstallImageCodec(IntPtr codecInfo);
        uint UninstallImageCodec(string codecName, uint flags);
    }
}
