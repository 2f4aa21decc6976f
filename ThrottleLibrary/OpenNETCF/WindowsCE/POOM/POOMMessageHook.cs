/*
 * Logs on to Pocket Outlook with this message window's handle, records the Oid of the default
 * contacts, calendar and tasks folders, and sets and saves a property on each folder. WndProc
 * later compares a message's LParam with those Oids to pick the item type. For the six create,
 * change and delete messages it raises Changed with the message, type, WParam and LParam.
 */
using System;
using Microsoft.WindowsCE.Forms;
using PocketOutlook;
using OpenNETCF.Interop.COM;

namespace OpenNETCF.WindowsCE.POOM
{
	internal class POOMMessageHook : MessageWindow
	{
		public event POOMChangeDelegate Changed;

		int m_contactOid = 0;
		int m_calendarOid = 0;
		int m_taskOid = 0;
		private PocketOutlook.ApplicationClass m_outlookAppClass = new PocketOutlook.ApplicationClass();

		public POOMMessageHook() : base()
		{
			this.m_outlookAppClass.Logon(this.Hwnd.ToInt32());

			SubscribeToNotifications(OlDefaultFolders.olFolderContacts);
			SubscribeToNotifications(OlDefaultFolders.olFolderCalendar);
			SubscribeToNotifications(OlDefaultFolders.olFolderTasks);		
		}

		~POOMMessageHook()
		{
			// Logoff happens only when the finalizer runs.
			this.m_outlookAppClass.Logoff();
		}

		private void SubscribeToNotifications(OlDefaultFolders folder)
		{
			IItem item = (IItem)this.m_outlookAppClass.GetDefaultFolder(folder);
			int oid;
			item.get_Oid(out oid);
			switch(folder)
			{
				case OlDefaultFolders.olFolderContacts:
					m_contactOid = oid;
					break;
				case OlDefaultFolders.olFolderCalendar:
					m_calendarOid = oid;
					break;
				case OlDefaultFolders.olFolderTasks:
					m_taskOid = oid;
					break;
			}

			CEPROPVAL propVal = new CEPROPVAL();
			propVal.PropertyID = 268501011;
			propVal.Data = 3; //TRUE_FOR_ALL_PROCESSES | TRUE_FOR_LOCAL_PROCESS
			// A result other than S_OK throws, so the constructor fails at the first folder that
			// rejects the property.
			if(item.SetProps(0, 1, (byte[])propVal) != HRESULT.S_OK)
				throw new Exception("Failed to set property");
			
			// Save the folder property
			item.Save();
		}

		protected override void WndProc(ref Message m)
		{
			PIMItemType type = PIMItemType.Unknown;

			// An LParam matching none of the three Oids leaves the type Unknown, and the event
			// still fires for the listed messages.
			if(m.LParam.ToInt32() == m_contactOid)
				type = PIMItemType.Contact;
			else if(m.LParam.ToInt32() == m_calendarOid)
				type = PIMItemType.Calendar;
			else if(m.LParam.ToInt32() == m_taskOid)
				type = PIMItemType.Task;
			
			switch(m.Msg)
			{
				case (int) PIMNotificationMessage.CreatedLocal:
				case (int) PIMNotificationMessage.ChangedLocal:
				case (int) PIMNotificationMessage.DeletedLocal:	
				case (int) PIMNotificationMessage.CreatedRemote:
				case (int) PIMNotificationMessage.ChangedRemote:
				case (int) PIMNotificationMessage.DeletedRemote:
					if(Changed !=null)
					{
						Changed((PIMNotificationMessage)m.Msg, type, m.WParam.ToInt32(), m.LParam.ToInt32());
					}
					break;
				default:
					// Every other message goes to the base window unchanged.
					base.WndProc(ref m);
					break;
			}
		}
	}
}
