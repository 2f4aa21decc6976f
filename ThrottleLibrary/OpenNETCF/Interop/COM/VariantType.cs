/*
 * Internal variant type tags, listed out of numeric order and matched by exact value.
 */
namespace OpenNETCF.Interop.COM
{
	enum VariantType
	{
		PIM_STREAM = 100,
		PIM_AUTO_I4 = 102,
		I2 = 2,
		UI2 = 18,
		I4 = 3,
		UI4 = 19,
		FILETIME = 64,
		LPWSTR = 31,
		BLOB = 65,
		BOOL = 11,
		R8 = 5,
	}
}
