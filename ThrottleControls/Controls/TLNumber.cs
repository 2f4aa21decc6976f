/*
 * Implements a numeric slider whose knob offset, sliderpos, is the source of truth for FValue.
 * SetValue clamps a number to Min..Max, maps it to sliderpos and, unless told not to, writes the
 * formatted text to the base Value string. Changed and Resized run the reverse path, parsing that
 * string to reposition the knob. Dragging moves the knob in rounded steps, and a click opens a
 * text dialog for typing a number.
 */
using System;

namespace ThrottleControls.Controls
{
    public class TLNumber:TLControl
    {
        #region Members

        System.Globalization.NumberFormatInfo _NumberFormatInfo = new System.Globalization.NumberFormatInfo();

        float value = 0;
        int sliderpos = 0;
        float precision = 1; //Acceptable values: 1,10,100
        /// <summary>
        /// Precision of the value of the control, 
        /// unless you set the precision higher than 10, 
        /// the value will have an acceptable precision
        /// of one decimal place
        /// </summary>
        public float Precision
        {
            get
            {
                return precision;
            }
            set
            {
                precision = value;
                // Digits come from Precision/10: 1 gives 0 decimal places, 10 gives 1.
                _NumberFormatInfo.NumberDecimalDigits = (int)(value / 10);
            }
        }
        /// <summary>
        /// Minimum value that can be set in this control for its Value property
        /// </summary>
        public float Min = 0;
        
        /// <summary>
        /// Maximum value that can be set in this control for its Value property
        /// </summary>
        public float Max = 100;

        /// <summary>
        /// Value of the control formatted by precision and range established
        /// for the control
        /// </summary>
        public float FValue
        {
            get {
                // Inverse of the mapping in SetValue: the knob starts at Slider.Width/4 and
                // travels Width minus 1.5 slider widths. E.g. slider 40, Width 200, Min 0, Max
                // 100: track 140, so sliderpos 80 gives 100*70/140 = 50, then rounding to
                // 1/Precision and clamping.
                float tval = (float)Math.Round((Min + ((Max - Min) * (sliderpos - (RS.Slider.Width / 4)) / (Width - RS.Slider.Width * 3 / 2))) * Precision) / Precision;
                if (tval < Min) return Min;
                if (tval > Max) return Max;
                return tval;
            }
            set
            {
                // Setting an equal value does nothing, so no Value write or repaint happens.
                if (FValue != value)
                {
                    SetValue(value);
                    Invalidate();
                }
            }
        }

        #endregion

        #region Constructor

        public TLNumber()
        {
            Height = RS.TextBox.Height;
            Changed +=new EventHandler(TLNumber_Changed);
            Resized += new EventHandler(TLNumber_Resized);
            Clicked += new System.Windows.Forms.MouseEventHandler(TLNumber_Clicked);
            // Parsing in SetValue(string) and formatting above Precision 1 use '.' whatever the
            // current culture.
            _NumberFormatInfo.NumberDecimalSeparator = ".";
            _NumberFormatInfo.NumberDecimalDigits = 0;
        }

        #endregion

        #region Event methods

        void TLNumber_Clicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The dialog is pre-filled with the current value; on OK the text is parsed and set,
            // and a parse error leaves the value as it was.
            Dialog.TextInputDialog td = new ThrottleControls.Dialog.TextInputDialog();
            td.Value = FValue.ToString(); //Display current value
            td.ShowDialog();
            if (td.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                try { SetValue(float.Parse(td.Value)); Invalidate(); }
                catch (Exception) { } //This could be an out-of-range value (or a non numeric value), so just discard it
            }
            td.Dispose();
        }

        void TLNumber_Resized(object sender, EventArgs e)
        {
            // A width change alters the track length, so the knob is re-placed from the stored
            // Value text.
            SetValue(Value);
        }

        void SetValue(string Value)
        {
            try
            {
                // Parses only when the base Value differs from the knob's formatted value, and
                // passes false so Value is not written back from inside its own change handler;
                // unparseable text is ignored.
                if (this.Value != GetValue())
                {
                    SetValue(float.Parse(Value, _NumberFormatInfo), false);
                }
            }
            catch (Exception) { }
        }

        void TLNumber_Changed(object sender, EventArgs e)
        {
            SetValue(Value);
        }

        #endregion

        #region Private methods

        //Returns the value as a formatted string
        public string GetValue()
        {
            // Precision 1 or less uses the default current-culture format; higher precision uses
            // the general format with the '.' separator.
            if (Precision <= 1)
            {
                return FValue.ToString();
            }
            else
            {
                return FValue.ToString(_NumberFormatInfo);
            }
        }

        void SetValue(float value)
        {
            SetValue(value, true);
        }

        void SetValue(float value, bool set)
        {
            if (value > Max) value = Max;
            else if (value < Min) value = Min;
            this.value = value;
            // E.g. slider 40, Width 200, Min 0, Max 100, Precision 1: value 50 gives 10 +
            // round(50*140/100) = 80.
            sliderpos = RS.Slider.Width/4+(int)((float)Math.Round((value - Min) * (Width - RS.Slider.Width * 3 / 2) / (Max - Min) * Precision) / Precision);
            if (set)
            {
                Value = GetValue();
            }
        }

        #endregion

        #region Event Handlers

        public override bool MouseMove(System.Drawing.Point p)
        {
            // Centres the knob under the pointer.
            int sp = p.X - RS.Slider.Width / 2;
            if (sliderpos != sp)
            {
                int tpos = sliderpos;
                float actValue = FValue;
                sliderpos = sp;
                // A move too small to change the rounded value is undone, so the knob snaps
                // between steps; otherwise SetValue re-snaps it to the exact spot for the new
                // value and updates Value.
                if (FValue == actValue)
                {
                    sliderpos = tpos;
                    return true;
                }
                else
                {
                    SetValue(FValue);
                    Invalidate();
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Draws the track in three slices like the combo button, then the knob at sliderpos with
        /// FValue centred on it.
        /// </summary>
        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset)
        {
            g.DrawImage(RS.TextBox,
                new System.Drawing.Rectangle(offset.X + X, offset.Y + Y, RS.TextBox.Width / 2 + 1, RS.TextBox.Height),
                new System.Drawing.Rectangle(0,0,RS.TextBox.Width/2, RS.TextBox.Height),
                System.Drawing.GraphicsUnit.Pixel);

            g.DrawImage(RS.TextBox,
                new System.Drawing.Rectangle(offset.X + Right - RS.TextBox.Width/2, offset.Y + Y, RS.TextBox.Width/2 + 1, RS.TextBox.Height),
                new System.Drawing.Rectangle(RS.TextBox.Width/2,0, RS.TextBox.Width/2, RS.TextBox.Height),
                System.Drawing.GraphicsUnit.Pixel);

            g.DrawImage(RS.TextBox,
                new System.Drawing.Rectangle(offset.X + X + RS.TextBox.Width / 2, offset.Y + Y, Width - RS.TextBox.Width + 1, RS.TextBox.Height),
                new System.Drawing.Rectangle(RS.TextBox.Width / 2, 0, 1, RS.TextBox.Height),
                System.Drawing.GraphicsUnit.Pixel);

            // Slider
            g.DrawImage(RS.Slider,
                new System.Drawing.Rectangle(offset.X + X + sliderpos, offset.Y + Y, RS.Slider.Width+1, RS.Slider.Height),
                new System.Drawing.Rectangle(0,0,RS.Slider.Width, RS.Slider.Height),
                System.Drawing.GraphicsUnit.Pixel);

            System.Drawing.StringFormat centrado = new System.Drawing.StringFormat();
            centrado.LineAlignment = System.Drawing.StringAlignment.Center;
            centrado.Alignment = System.Drawing.StringAlignment.Center;
            g.DrawString(FValue.ToString(), Font,
                new System.Drawing.SolidBrush(ForeColor),
                new System.Drawing.RectangleF(X + offset.X + sliderpos, Y + offset.Y, RS.Slider.Width + 1, RS.Slider.Height),
                centrado);
        }
    }
}
