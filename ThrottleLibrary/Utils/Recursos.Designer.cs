namespace Utils {
    /// <summary>
    /// Strongly typed access to the Utils.Recursos resources: the icons of the theme and widget
    /// lists.
    /// </summary>
    internal class Recursos {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Utils.Recursos", typeof(Recursos).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap delete {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("delete")));
            }
        }

        internal static System.Drawing.Bitmap settings {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("settings")));
            }
        }
    }
}
