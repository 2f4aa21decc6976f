/*
 * Packs a color into 16-bit 5-6-5 form: red in bits 11–15, green in 5–10, blue in 0–4, each scaled
 * down from 0–255.
 */
using System.Drawing;

namespace DirectDrawWrapper
{
	internal static class ColorUtil
	{
		public static uint GetColor(ref Color color, ref DDPIXELFORMAT pixelFormat)
		{
			// Division truncates: R = 128 gives 128 * 31 / 255 = 15.
			byte red = (byte)(color.R * 0x1f / 0xff);
			byte green = (byte)(color.G * 0x3f / 0xff);
			byte blue = (byte)(color.B * 0x1f / 0xff);

			return (uint)(((red & 0x1f) << 11) | ((green & 0x3f) << 5) | (blue & 0x1f));
		}

		private static void GetMaskSize(int mask, out int start, out int end)
		{
			int size = 4;
			bool mode = false;
			end = start = 0;
			for (int c= 0; c < 4; c++)
			{
				int test = 1 << c;
				if ((mask &test)==test)
				{
					if (!mode)
					{
						start = end = c;
					}
					else
					{
						end = c;
					}

				}
			}
		}
	}
}
