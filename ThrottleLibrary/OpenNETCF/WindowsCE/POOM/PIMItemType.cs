/*
 * PIM item kinds numbered 0 to 3, with Unknown as the zero default.
 */
namespace OpenNETCF.WindowsCE.POOM
{
	public enum PIMItemType
	{
		Unknown = 0,
		Contact = 1,
		Calendar = 2,
		Task = 3
	}
}
