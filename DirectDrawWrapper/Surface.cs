using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectDrawWrapper
{
	/// <summary>
	/// A DirectDraw surface created by a DirectDrawGraphics: it can be drawn onto another surface
	/// and loaded from an image.
	/// </summary>
	public class Surface : IDisposable
	{
		private DirectDrawGraphics _graphics;
		internal IDDrawSurface _surface;

		internal Surface(DirectDrawGraphics graphics, IDDrawSurface surface)
		{
			_graphics = graphics;
			_surface = surface;
		}

		private DDSURFACEDESC Description
		{
			get
			{
				DDSURFACEDESC desc = new DDSURFACEDESC();
				desc.dwSize = (uint)Marshal.SizeOf(typeof(DDSURFACEDESC));
				uint result = _surface.GetSurfaceDesc(ref desc);
				if (result != 0) {
					throw ExceptionUtil.Create(result);
				}
				return desc;
			}
		}

		public int Width
		{
			get { return (int)Description.dwWidth; }
		}

		public int Height
		{
			get { return (int)Description.dwHeight; }
		}

		/// <summary>
		/// Copies srcRect of source into destRect of this surface.
		/// </summary>
		public void Draw(ref tagRECT destRect, Surface source, ref tagRECT srcRect, BltFlags flags)
		{
			uint result = _surface.Blt(ref destRect, source._surface, ref srcRect, flags, IntPtr.Zero);
			if (result != 0) {
				throw ExceptionUtil.Create(result);
			}
		}

		/// <summary>
		/// Draws the image at the top left corner of the surface through the surface's GDI context.
		/// </summary>
		internal void LoadImage(Bitmap image)
		{
			IntPtr hdc;
			uint result = _surface.GetDC(out hdc);
			if (result != 0) {
				throw ExceptionUtil.Create(result);
			}
			using (Graphics g = Graphics.FromHdc(hdc)) {
				g.DrawImage(image, 0, 0);
			}
			_surface.ReleaseDC(hdc);
		}

		public void Dispose()
		{
			if (_surface != null) Marshal.FinalReleaseComObject(_surface);
			_surface = null;
		}
	}
}
