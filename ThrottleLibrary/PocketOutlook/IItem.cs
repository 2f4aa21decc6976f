/*
 * Imported COM item interface based on IUnknown; methods must keep declaration order, which fixes
 * their vtable slots. Only GetProps and SetProps return HRESULT for the caller to check; the rest
 * throw exceptions on failure codes.
 */
using System;
using System.Runtime.InteropServices;
using OpenNETCF.Interop.COM;


namespace PocketOutlook
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("FB8998D0-38F0-4d12-AC56-4EC8FCE9F3D5")]
    interface IItem
    {
        /// <summary>
        /// rgPropID is marshaled as a native array, and prgVals and pcbBuffer are passed by ref so
        /// the callee can write them back.
        /// </summary>
        [PreserveSig]
        HRESULT GetProps([MarshalAs(UnmanagedType.LPArray)]int[] rgPropID, int ulFlags, int cProps, ref IntPtr prgVals, ref int pcbBuffer, IntPtr hHeap);
        [PreserveSig]
        HRESULT SetProps(int ulFlags, int cProps, [MarshalAs(UnmanagedType.LPArray)]Byte[] rgVals);
        void Save();
        void Delete();
        void Display(IntPtr hwndParent);
        void Edit(IntPtr hwndParent);
        IItem Copy();
        void get_Oid(out int poid);
        void OpenProperty(Int32 propID, UInt32 dwMode, [MarshalAs(UnmanagedType.Interface)] out object ppStream);
        void get_DefaultItemType(out int polItem);
        void get_Application([MarshalAs(UnmanagedType.Interface)] out object ppolApp);
        void get_Parent([MarshalAs(UnmanagedType.Interface)] out object ppIFolder);
        void AddCategory(String pszwCategory);
        void RemoveCategory(String pszwCategory);
    }
}
