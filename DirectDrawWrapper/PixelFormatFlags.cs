/*
 * Pixel format bits as uint; the last three names alias DDPF_ members with equal values, so
 * ToString may print either name.
 */
namespace DirectDrawWrapper
{
	public enum PixelFormatFlags : uint 
	{
		DDPF_ALPHAPIXELS = 0x00000001,
		DDPF_ALPHA = 0x00000002,
		DDPF_FOURCC = 0x00000004,
		DDPF_PALETTEINDEXED = 0x00000020,
		DDPF_RGB = 0x00000040,
		DDPF_ALPHAPREMULT = 0x00008000,
		ALPHAPIXELS = DDPF_ALPHAPIXELS,
		RGB = DDPF_RGB,
		ALPHAPREMULT = DDPF_ALPHAPREMULT
	}
}
