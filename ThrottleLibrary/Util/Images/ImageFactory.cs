using System;
using ThrottleLibrary.Util.Images;
using System.Drawing;

namespace ThrottleLibrary.Util.Images {
	public class ImageFactory {
		public static ThrottleImage GetInstance(byte[] data) {
			try {
				return new ThrottleImage(new Bitmap(new System.IO.MemoryStream(data)));
			} catch (Exception e) {
				System.Diagnostics.Debug.WriteLine(e + "\n" + data + " " + System.Environment.StackTrace);
			}
			return null;
		}

		public static ThrottleImage GetInstance(string Path) {
			return ThrottleImageCache.Retrieve(Path);
		}

		/// <summary>
		/// An image of its own, not shared with other users of the path.
		/// </summary>
		public static ThrottleImage GetInstanceUnwrapped(string Path) {
			Bitmap b = ThrottleImageCache.Load(Path);
			return b == null ? null : new ThrottleImage(b);
		}

		public static ThrottleImage GetUUIDInstance(string Path) {
			return null;
		}

		public static ThrottleImage GetInstanceSize(ThrottleImage img,int width, int height) {
			return ThrottleImageCache.Resize(img, width, height);
		}

		public static ThrottleImage GetCroppedInstanceFrom(ThrottleImage img, int extra) {
			// The border is trimmed equally on all sides: a 100x80 image with extra 5 gives the
			// rectangle (5,5,90,70).
			Rectangle rect = new Rectangle(extra, extra, img.Width - 2*extra, img.Height - 2*extra);
			return ThrottleImageCache.FromStore("cache://cropped" + img.path+rect.ToString(), new StoreData(rect, img.path, "CROP"));
      }

		public static ThrottleImage GetSizedInstanceFrom(ThrottleImage img, int w, int h) {
			Rectangle rect = new Rectangle(0,0,w,h);
			return ThrottleImageCache.FromStore("cache://" + w + " x " + h + " " + img.path, new StoreData(rect, img.path, "RESIZE"));
      }

		public static void Invalidate(string path) {
         // Lowercasing first lets the "cache" prefix test match keys written in any case.
         path=path.ToLower();

		   if (path.StartsWith("cache")) {
	         ThrottleImageCache.RemoveFile(path);
		   } else {
		      ThrottleImageCache.RemoveKeysForPath(path);
			}
		}

	}
}
