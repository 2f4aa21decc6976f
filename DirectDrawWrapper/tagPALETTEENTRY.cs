/*
 * Four-byte palette entry: red, green and blue bytes plus a flags byte, in that order.
 */
namespace DirectDrawWrapper
{
	public struct tagPALETTEENTRY
	{
		public byte peRed;
		public byte peGreen;
		public byte peBlue;
		public byte peFlags;
	}
}
