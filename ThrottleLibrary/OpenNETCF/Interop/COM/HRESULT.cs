/*
 * Internal result codes with only S_OK (0) and S_FALSE (1) named; any other returned code appears
 * as an unnamed int value.
 */
namespace OpenNETCF.Interop.COM
{
	enum HRESULT : int
	{
		S_OK = 0,
		S_FALSE = 1
	}
}
