/*
 * Two same-signature delegates, one internal and one public; being distinct types, neither
 * converts implicitly to the other.
 */
namespace OpenNETCF.WindowsCE.POOM
{
	delegate void POOMChangeDelegate(PIMNotificationMessage notification, PIMItemType itemType, int itemOID, int databaseOID);

	public delegate void OutlookItemChangeDelegate(PIMNotificationMessage notification, PIMItemType itemType, int itemOID, int databaseOID);
}
