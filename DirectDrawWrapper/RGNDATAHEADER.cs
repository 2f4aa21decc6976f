/*
 * Region header of four uint fields followed by a tagRECT bound, laid out in declaration order.
 */
namespace DirectDrawWrapper
{
	public struct RGNDATAHEADER
	{
		public uint dwSize;
		public uint iType;
		public uint nCount;
		public uint nRgnSize;
		public tagRECT rcBound;
	}
}
