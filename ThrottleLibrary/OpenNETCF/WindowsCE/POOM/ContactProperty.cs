/*
 * Contact property identifiers as int, matched by exact value rather than combined as bits; the
 * blank line sets contact fields apart from item-level ones such as OID, categories, picture and
 * body.
 */
namespace OpenNETCF.WindowsCE.POOM
{
	public enum ContactProperty : int
	{
		Ringtone = 11010079,
		Manager = 9240607,
		Nickname = 8781855,
		IM1Address = 9633823,
		IM2Address = 9699359,
		IM3Address = 9764895,
		GovernmentID = 11141151,
		CustomerID = 11075615,
		CompanyTelephoneNumber = 10485791,
		AccountName = 11206687,
		SIMPhone = 196639,

		OID = 268435558,
		FolderNotifications = 268501011,
		FolderCategories = 270139423,
		SourceID = 270204947,
		Recent = 270270475,
		Categories = 270336031,
		Picture = 16711780,
		BodyBinary = 1966180,
		BodyText = 270467103
	}
}
