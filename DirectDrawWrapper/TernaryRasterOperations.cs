/*
 * Standard GDI ternary raster operation codes, typed uint, as used by BitBlt-style calls; the enum
 * is internal, so only this assembly can name it.
 */
namespace DirectDrawWrapper
{
	enum TernaryRasterOperations : uint 
	{
		SRCCOPY = 0x00CC0020u,
		SRCPAINT = 0x00EE0086u,
		SRCAND = 0x008800C6u,
		SRCINVERT = 0x00660046u,
		SRCERASE = 0x00440328u,
		NOTSRCCOPY = 0x00330008u,
		NOTSRCERASE = 0x001100A6u,
		MERGECOPY = 0x00C000CAu,
		MERGEPAINT = 0x00BB0226u,
		PATCOPY = 0x00F00021u,
		PATPAINT = 0x00FB0A09u,
		PATINVERT = 0x005A0049u,
		DSTINVERT = 0x00550009u,
		BLACKNESS = 0x00000042u,
		WHITENESS = 0x00FF0062u
	}
}
