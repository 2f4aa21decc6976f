/*
 * Vertical-blank wait modes, begin as zero and end as one; they are choices, not combinable bits.
 */
namespace DirectDrawWrapper
{
	public enum WaitForVBlankFlags : uint
	{
		WAITVB_BLOCKBEGIN = 0x00000000,
		WAITVB_BLOCKEND = 0x00000001
	}
}
