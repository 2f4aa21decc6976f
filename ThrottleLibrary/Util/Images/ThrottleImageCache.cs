using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.WindowsMobile.PocketOutlook;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// Loads images by path and shares one image among all who ask for the same path (case is
    /// ignored). Besides image files it knows ":Contact:id:w:h" (a contact's photo), programs and
    /// shortcuts (their shell icon) and derived "cache://" keys made with StoreData.
    /// </summary>
    public static class ThrottleImageCache
    {
        private static Dictionary<string, ThrottleImage> images = new Dictionary<string, ThrottleImage>();
        private static Dictionary<string, StoreData> stores = new Dictionary<string, StoreData>();

        public static ThrottleImage Retrieve(string path)
        {
            string key = path.ToLower();
            lock (images)
            {
                ThrottleImage img;
                if (images.TryGetValue(key, out img))
                {
                    img.users++;
                    return img;
                }
                Bitmap b = Load(path);
                if (b == null) return null;
                img = new ThrottleImgRotable(b);
                img.path = path;
                images[key] = img;
                return img;
            }
        }

        /// <summary>
        /// Gives back an image: the last of its users frees it. Returns whether it is to be freed.
        /// </summary>
        internal static bool Release(ThrottleImage img)
        {
            lock (images)
            {
                if (--img.users > 0) return false;
                ThrottleImage cached;
                if (images.TryGetValue(img.path.ToLower(), out cached) && cached == img)
                    images.Remove(img.path.ToLower());
                return true;
            }
        }

        internal static void Retake(ThrottleImage img)
        {
            lock (images)
                img.users++;
        }

        internal static Bitmap Reload(ThrottleImage img)
        {
            lock (images)
            {
                img.users = 1;
                images[img.path.ToLower()] = img;
                return Load(img.path);
            }
        }

        /// <summary>
        /// The pixels of a path, or null when it names nothing that can be shown.
        /// </summary>
        internal static Bitmap Load(string path)
        {
            try
            {
                StoreData store;
                lock (stores)
                    stores.TryGetValue(path.ToLower(), out store);
                if (store != null)
                    return Derive(store);
                if (path.ToLower().StartsWith(":contact:"))
                    return ContactPhoto(path.Split(':'));
                string file = new FileInfo(path).FullName;
                string ext = Path.GetExtension(file).ToLower();
                if (ext == ".exe" || ext == ".lnk")
                {
                    using (Icon icon = ShellIcon.GetLargeIcon(file))
                        return icon.ToBitmap();
                }
                using (Bitmap b = new Bitmap(file))
                    return new Bitmap(b);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Image " + path + " not loaded: " + e.Message);
                return null;
            }
        }

        private static Bitmap Derive(StoreData store)
        {
            ThrottleImage source = Retrieve(store.sourcePath);
            if (source == null) return null;
            try
            {
                Bitmap b = new Bitmap(store.rect.Width, store.rect.Height);
                using (Graphics g = Graphics.FromImage(b))
                {
                    if (store.operation == "CROP")
                        g.DrawImage(source.Bitmap, new Rectangle(0, 0, b.Width, b.Height), store.rect, GraphicsUnit.Pixel);
                    else
                        g.DrawImage(source.Bitmap, 0, 0, b.Width, b.Height);
                }
                return b;
            }
            finally
            {
                source.Dispose();
            }
        }

        /// <summary>
        /// ":Contact:id:w:h": the contact's picture at w x h, or a blank one when it has none.
        /// </summary>
        private static Bitmap ContactPhoto(string[] parts)
        {
            int w = int.Parse(parts[3]), h = int.Parse(parts[4]);
            Bitmap b = new Bitmap(w, h);
            using (OutlookSession session = new OutlookSession())
            {
                foreach (Contact c in session.Contacts.Items)
                {
                    if (c.ItemId.ToString() == parts[2] && c.Picture != null)
                    {
                        using (Graphics g = Graphics.FromImage(b))
                            g.DrawImage(c.Picture, 0, 0, w, h);
                        c.Picture.Dispose();
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// A copy of an image at another size, not shared.
        /// </summary>
        public static ThrottleImage Resize(ThrottleImage img, int width, int height)
        {
            return new ThrottleImage(new Bitmap(img.Bitmap, width, height));
        }

        public static ThrottleImage FromStore(string key, StoreData data)
        {
            lock (stores)
                stores[key.ToLower()] = data;
            return Retrieve(key);
        }

        /// <summary>
        /// Forgets one key: the next request loads it anew.
        /// </summary>
        public static void RemoveFile(string key)
        {
            lock (images)
                images.Remove(key.ToLower());
        }

        /// <summary>
        /// Forgets a path and every key derived from it.
        /// </summary>
        public static void RemoveKeysForPath(string path)
        {
            lock (images)
            {
                List<string> keys = new List<string>();
                foreach (string key in images.Keys)
                    if (key.Contains(path.ToLower()))
                        keys.Add(key);
                foreach (string key in keys)
                    images.Remove(key);
            }
        }
    }
}
