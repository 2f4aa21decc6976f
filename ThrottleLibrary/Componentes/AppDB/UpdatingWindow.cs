/*
 * Watches folders for shell file events through a hidden message window. AddFolder sends
 * WM_REGISTER to the window itself with the folder name's szString as wParam, and WndProc passes
 * that pointer to SHChangeNotifyRegister for create, delete, rename and folder events. When
 * WM_FILECHANGEINFO arrives, Changed fires. Monitored keeps each folder from being registered
 * twice.
 */
using System;
using System.Diagnostics;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using ThrottleLibrary.Util;
using System.Collections.Generic;

namespace ThrottleLibrary.Componentes.AppDB
{
	internal class UpdatingWindow : MessageWindow
	{
		/// <summary>
		/// Field order and the 4-byte BOOL match the native entry that SHChangeNotifyRegister
		/// reads.
		/// </summary>
		private struct SHChangeNotifyEntry
		{
			public UInt32 EventMask;
			public IntPtr WatchDir;
			[MarshalAs(UnmanagedType.Bool)]
			public Boolean Recursize;
		}
		#region events
		internal event EventHandler Changed;
		Dictionary<string, string> Monitored = new Dictionary<string, string>();
		#endregion
		private const Int32 WM_FILECHANGEINFO = 0x8101;
		private const Int32 WM_REGISTER = 0x8401;

		private const UInt64
			SHCNE_RENAME = 0x00000001,
			SHCNE_RENAMEITEM = 0x00000001,
			SHCNE_CREATE = 0x00000002,
			SHCNE_DELETE = 0x00000004,
			SHCNE_MKDIR = 0x00000008,
			SHCNE_RMDIR = 0x00000010,
			SHCNE_MEDIAINSERTED = 0x00000020,
			SHCNE_MEDIAREMOVED = 0x00000040,
			SHCNE_DRIVEREMOVED = 0x00000080,
			SHCNE_DRIVEADD = 0x00000100,
			SHCNE_NETSHARE = 0x00000200,
			SHCNE_NETUNSHARE = 0x00000400,
			SHCNE_ATTRIBUTES = 0x00000800,
			SHCNE_UPDATEDIR = 0x00001000,
			SHCNE_UPDATEITEM = 0x00002000,
			SHCNE_SERVERDISCONNECT = 0x00004000,
			SHCNE_UPDATEIMAGE = 0x00008000,
			SHCNE_DRIVEADDGUI = 0x00010000,
			SHCNE_RENAMEFOLDER = 0x00020000,
			SHCNE_ASSOCCHANGED = 0x08000000,
			SHCNE_DISKEVENTS = 0x0002381F,
			SHCNE_GLOBALEVENTS = 0x0C0581E0,
			SHCNE_ALLEVENTS = 0x7FFFFFFF,
			SHCNE_INTERRUPT = 0x80000000;

		[DllImport("coredll.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("aygshell.dll", EntryPoint = "SHChangeNotifyRegister")]
		private static extern Int32 SHChangeNotifyRegister(IntPtr hwnd, ref SHChangeNotifyEntry entry);

		public UpdatingWindow()
			: base()
		{
		}

		public void AddFolder(string folder)
		{
			if (!Monitored.ContainsKey(folder))
			{
				Monitored[folder] = folder;
				StringPtr nFolder = new StringPtr(folder);
				// SendMessage waits for WndProc to finish, so the buffer behind szString stays
				// allocated through registration and Free runs only afterwards.
				SendMessage(Hwnd, WM_REGISTER, nFolder.szString, (IntPtr)0);
				nFolder.Free();
			}
		}

		private void pAddFolder(IntPtr folder)
		{
			try
			{
				SHChangeNotifyEntry e = new SHChangeNotifyEntry();
				StringPtr nFolder = new StringPtr();
				nFolder.szString = folder;
				e.WatchDir = folder;
				// SHCNE_RENAME and SHCNE_RENAMEITEM share one bit, so item renames are included.
				e.EventMask = (UInt32)(SHCNE_RENAMEITEM | SHCNE_CREATE | SHCNE_DELETE | SHCNE_MKDIR | SHCNE_RMDIR | SHCNE_RENAMEFOLDER);
				// Not recursive: each subfolder needs its own AddFolder call, which countFiles
				// makes for every directory it visits.
				e.Recursize = false;
				SHChangeNotifyRegister(Hwnd, ref e);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex + "");
			}
		}

		protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
		{
			switch (m.Msg)
			{
				// WM_REGISTER registers the folder it points to; every other message returns
				// early, and only WM_FILECHANGEINFO reaches the Changed event.
				case WM_REGISTER: pAddFolder(m.WParam); return;
				case WM_FILECHANGEINFO: break;
				default: return;
			}
			Debug.WriteLine("AppDB Update!!");
			if (Changed != null) Changed(this, new EventArgs());
		}

	}
}
