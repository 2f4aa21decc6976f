using System.Drawing;
using ThrottleControls.Util;

namespace ThrottleControls {
    public class RS {

        public static Bitmap separator = Properties.Resources.separator;
        public static Bitmap DropDown = Properties.Resources.DropDown;
        public static Bitmap TextBox = Properties.Resources.TextBox;
        public static Bitmap CheckBox_Off = Properties.Resources.CheckBox_Off;
        public static Bitmap CheckBox_On = Properties.Resources.CheckBox_On;
        public static Bitmap EmptyButton = Properties.Resources.EmptyButton;
        public static Bitmap ComboOpen = Properties.Resources.ComboOpen;
        public static Bitmap Slider = Properties.Resources.Slider;
        public static Bitmap DropUp;

        private static float fScale = 0;

        public static void Scale(float scale) {

            if (scale != fScale) {
                fScale = scale;
                separator = ScaleImage(separator,scale);
                DropDown = ScaleImage(DropDown,scale);
                TextBox = ScaleImage(TextBox, scale);
                CheckBox_Off = ScaleImage(CheckBox_Off, scale);
                CheckBox_On = ScaleImage(CheckBox_On, scale);
                EmptyButton = ScaleImage(EmptyButton, scale);
                ComboOpen = ScaleImage(ComboOpen, scale);
                Slider = ScaleImage(Slider, scale);

                if (DropUp != null)
                    DropUp.Dispose();

                DropUp = new System.Drawing.Bitmap(DropDown.Width, DropDown.Height);
                for (int y = 0; y < DropDown.Height; y++)
                    for (int x = 0; x < DropDown.Width; x++)
                        DropUp.SetPixel(x, DropDown.Height - 1 - y, DropDown.GetPixel(x, y));
            }
        }
        private static Bitmap ScaleImage(Bitmap bm, float scale) {
            var bm2=new Bitmap((int)(bm.Width/scale),(int)(bm.Height/scale));
            var g=Graphics.FromImage(bm2);
            g.DrawImage(bm, new Rectangle(0, 0, bm2.Width, bm2.Height), new Rectangle(0, 0, bm.Width, bm.Height), GraphicsUnit.Pixel);
            g.Dispose();

            bm.Dispose();
            return bm2;
        }
    }
}
