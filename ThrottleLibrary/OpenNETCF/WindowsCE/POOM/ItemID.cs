/*
 * Holds an integer item id that only code in the same assembly can set.
 */
namespace OpenNETCF.WindowsCE.POOM
{
	public class ItemID
	{
		protected int m_id = 0;

		internal ItemID(int itemID)
		{
			m_id = itemID;
		}
	}
}
