/*
 * Display mode flags with only None, equal to zero, defined.
 */
namespace DirectDrawWrapper
{
	public enum SetDisplayModeFlags : uint
	{
		None = 0
	}
}
