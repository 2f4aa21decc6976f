/*
 * Creates the imaging factory through COM the first time Factory is read, then keeps that one
 * instance in a static field and returns it on every later read.
 */
using System;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The imaging library's factory, made once through COM.
    /// </summary>
    public static class IImageWrapper
    {
        private static Guid CLSID_ImagingFactory = new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E");
        /// <summary>
        /// This IID matches the Guid on IImagingFactory, so the object CoCreateInstance returns is
        /// marshalled as that interface.
        /// </summary>
        private static Guid IID_IImagingFactory = new Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E");
        private static IImagingFactory factory;

        [DllImport("ole32.dll")]
        private static extern int CoCreateInstance(ref Guid clsid, IntPtr outer, int context, ref Guid iid, out IImagingFactory factory);

        public static IImagingFactory Factory
        {
            get
            {
                // Creation runs only while factory is null, and the status CoCreateInstance
                // returns is not read.
                if (factory == null)
                    CoCreateInstance(ref CLSID_ImagingFactory, IntPtr.Zero, 1, ref IID_IImagingFactory, out factory);
                return factory;
            }
        }
    }
}
