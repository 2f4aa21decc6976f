/*
 * Palette capability bit values, typed int, that can be OR-ed together.
 */
namespace DirectDrawWrapper
{
	public enum PaletteCapsFlags
	{
		PRIMARYSURFACE = 0x10,
		ALPHA = 0x400
	}
}
