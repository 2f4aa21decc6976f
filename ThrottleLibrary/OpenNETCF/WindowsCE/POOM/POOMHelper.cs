using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.WindowsMobile.PocketOutlook;
using OpenNETCF.Interop.COM;

namespace OpenNETCF.WindowsCE.POOM
{
  /// <summary>
  /// Provides utility methods for querying contact information through POOM.
  /// </summary>
  public static class POOMHelper
  {
    private static PocketOutlook.ApplicationClass m_outlookAppClass;
    private static POOMMessageHook m_hook;

    /// <summary>
    /// Occurs when an Outlook item is changed.
    /// </summary>
    public static event OutlookItemChangeDelegate OutlookItemChanged; 

    /// <summary>
    /// Initializes the <see cref="POOMHelper"/> class.
    /// </summary>
    static POOMHelper()
    {
      // This runs once, before first use, so every caller shares this application object and hook.
      m_outlookAppClass = new PocketOutlook.ApplicationClass();
      m_hook = new POOMMessageHook();
      // Every change the hook reports is passed on through OutlookItemChanged.
      m_hook.Changed += new POOMChangeDelegate(m_hook_Changed);
    }

		static void m_hook_ChangedLocal(PIMItemType itemType, int itemOID)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		static void m_hook_Changed(PIMNotificationMessage notification, PIMItemType itemType, int itemOID, int databaseOID)
		{
			// Without subscribers the notification is dropped instead of raising a
			// NullReferenceException.
			if (OutlookItemChanged != null)
				OutlookItemChanged(notification, itemType, itemOID, databaseOID);
		}

    public static object GetContactProperty(int itemOID, ContactProperty property)
    {
      PocketOutlook.IItem oItem = (PocketOutlook.IItem)m_outlookAppClass.GetItemFromOid(itemOID);

      // Requests exactly one property, at index 0 with a count of 1.
      int[] propIDs = new int[] { (int)property };
      IntPtr props = IntPtr.Zero;
      int size = 0;
      // This first call is used to get size, which sizes the StringBuilder and the buffer below.
      oItem.GetProps(propIDs, 0, 1, ref props, ref size, IntPtr.Zero);

      StringBuilder sb = new StringBuilder(size);
      props = Marshal.AllocHGlobal(size); //allocate enough space

	  if ( oItem.GetProps(propIDs, 0, 1, ref props, ref size, IntPtr.Zero) != HRESULT.S_OK)
	  {
		  string s = Marshal.PtrToStringUni(props);
		  Marshal.FreeHGlobal(props);
		  System.Diagnostics.Debugger.Break();
		  throw new Exception("Unable to read property");
	  }

      // The value is the string that the property's entry points to, 8 bytes in.
      sb.Append(Marshal.PtrToStringUni(Marshal.ReadIntPtr(props, 8)));
      Marshal.FreeHGlobal(props);
      return sb.ToString();
    }
  }
}
