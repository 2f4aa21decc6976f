/*
 * Unset members count up from the one before, so DeletedLocal is 0x8101, ChangedLocal 0x8102,
 * DeletedRemote 0x8106 and ChangedRemote 0x8107.
 */
namespace OpenNETCF.WindowsCE.POOM
{
	public enum PIMNotificationMessage
	{
		CreatedLocal = 0x8100,
		DeletedLocal,
		ChangedLocal,
		CreatedRemote = 0x8105,
		DeletedRemote,
		ChangedRemote
	}
}
