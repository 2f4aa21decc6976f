using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ThrottleLibrary.Util
{
    public class ShellIcon
    {
        /// <summary>
        /// Declared here so that both icon helpers can release the HICON that SHGetFileInfo hands
        /// back in SHFILEINFO.hIcon.
        /// </summary>
        [DllImport("coredll", EntryPoint = "DestroyIcon")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        // ShellInfo object: to store...
        // a. file icon (in Icon format... therefore called oIcon)
        // b. or, open/close directory icon (in Bitmap... therefore oBitmap)
        // See Win32 Structure pinvoke.net/default.aspx/Structures/SHFILEINFO.html
        public struct SHFILEINFO
        {
            /// <summary>
            /// // The HICON of the file
            /// </summary>
            public IntPtr hIcon;
            /// <summary>
            /// // The index of icon (in the system imagelist)
            /// </summary>
            public IntPtr iIcon;
            /// <summary>
            /// // various attributes of the object 
            /// </summary>
            public uint dwAttributes;
            /// <summary>
            /// // Case sensitive... and Windows cares! 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            /// <summary>
            /// type of the object (executable, cpl, directory...) 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;

        };

        /// <summary>
        /// P/Invoke declarations for the shell call. The flag values are combined with OR into
        /// uFlags.
        /// </summary>
        public class Win32
        {

            ////////////////////////////////////////////////////////
            /// Win32 Constants
            ////////////////////////////////////////////////////////
            // See Win32 Structures pinvoke.net/default.aspx/Constants.html
            /// <summary>
            // Get icon from shell
            /// </summary>
            public const uint SHGFI_ICON = 0x000000100;

            // store large icon (size = 32X32). Default
            public const uint SHGFI_LARGEICON = 0x000000000;

            // store small icon (size = 16X16).
            public const uint SHGFI_SMALLICON = 0x000000001;


            ////////////////////////////////////////////////////////
            /// Win32 Methods
            ////////////////////////////////////////////////////////
            // See Win32 Methods pinvoke.net/default.aspx/shell32/SHGetFileInfo.html
            [DllImport("coredll.dll")]
            public static extern IntPtr SHGetFileInfo(
                                                    // [in] pointer to a path string
                                                    string pszPath,
                                                    // [in] file attributes
                                                    uint dwFileAttributes,
                                                    // [in/out] ptr to SHFILEINFO structure (element of our Class)
                                                    ref SHFILEINFO psfi,
                                                    // [in] size of SHFILEINFO structure
                                                    uint cbSizeFileInfo,
                                                    // [in] flag which fields to return
                                                    //(combination of SHGetFileInfoConstants)
                                                    uint uFlags);
        }
       
        /// <summary>
        /// Asks the shell for the 16x16 icon of fileName. The return value is kept in hSysImgList
        /// but never read; only shinfo.hIcon is used.
        /// </summary>
        public static Icon GetSmallIcon(string fileName)
        {
            IntPtr hSysImgList;
            // The struct's size is passed as cbSizeFileInfo, and SHGFI_ICON makes the call fill
            // hIcon.
            ShellIcon.SHFILEINFO shinfo = new ShellIcon.SHFILEINFO();

            // Call Win32 SHGetFileInfo method
            hSysImgList = ShellIcon.Win32.SHGetFileInfo(fileName,
                                                        0,
                                                        ref shinfo,
                                                        (uint)Marshal.SizeOf(shinfo),
                                                        (ShellIcon.Win32.SHGFI_ICON |
                                                          ShellIcon.Win32.SHGFI_SMALLICON));
 
            //return the Icon
            // The returned Icon is a copy, so the HICON can be destroyed right after.
            Icon MyOIcon = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
            ShellIcon.DestroyIcon(shinfo.hIcon);
            return MyOIcon;
        }

        /// <summary>
        /// Same as GetSmallIcon, but SHGFI_LARGEICON is zero, so the flags reduce to SHGFI_ICON
        /// alone and the shell's default 32x32 size applies.
        /// </summary>
        public static Icon GetLargeIcon(string fileName)
        {
            IntPtr hSysImgList;
            ShellIcon.SHFILEINFO shinfo = new ShellIcon.SHFILEINFO();

            // Call Win32 SHGetFileInfo method
            hSysImgList = ShellIcon.Win32.SHGetFileInfo(fileName,
                                                        0,
                                                        ref shinfo,
                                                        (uint)Marshal.SizeOf(shinfo),
                                                        (ShellIcon.Win32.SHGFI_ICON |
                                                          ShellIcon.Win32.SHGFI_LARGEICON));

            //return the Icon
            // A copy is returned and the HICON released, exactly as in GetSmallIcon.
            Icon MyOIcon = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
            ShellIcon.DestroyIcon(shinfo.hIcon);
            return MyOIcon;
        }
    }
}
