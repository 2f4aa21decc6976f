/*
 * Form that edits one line of text. Value reads and writes the borderless text box docked at the
 * top, and the Ok and Cancel menu items set DialogResult and close the form. The soft input panel
 * is enabled at start and turned off on closing, and OnPaint alone fills the form and draws a
 * separator image under the text box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.ComponentModel;

namespace ThrottleControls.Dialog
{
	public class TextInputDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel SIP;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private TextBox InputBox;
		
		private System.ComponentModel.IContainer components = null;

		public TextInputDialog()
		{
			DialogResult = DialogResult.OK;
			InitializeComponent();
            this.Closing+=new CancelEventHandler(TextInputDialog_Closing);
            InputBox.TextAlign = HorizontalAlignment.Center;
            // Clears the designer's placeholder text so the box opens empty.
            Value = "";
		}

        public string Value { get { return InputBox.Text; } set { InputBox.Text = value; } }

        void TextInputDialog_Closing(object sender, CancelEventArgs e)
        {
            SIP.Enabled = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.FromArgb(56,55,60));
            int Lh = RS.separator.Width / 2;
            // Three slices are taken from the top half of RS.separator: the left Lh columns, a
            // 3-pixel middle strip stretched across Width-2*Lh, and the right Lh columns. This way
            // the ends keep their shape at any width.
            e.Graphics.DrawImage(RS.separator,new Rectangle(0,InputBox.Bottom,Lh,RS.separator.Height/2),new Rectangle(0,0,Lh - 1,RS.separator.Height / 2),GraphicsUnit.Pixel);
            e.Graphics.DrawImage(RS.separator, new Rectangle(Lh, InputBox.Bottom, Width-2*Lh, RS.separator.Height / 2), new Rectangle(Lh, 0, 3, RS.separator.Height / 2), GraphicsUnit.Pixel);
            e.Graphics.DrawImage(RS.separator, new Rectangle(Width-Lh, InputBox.Bottom, Lh, RS.separator.Height / 2), new Rectangle(RS.separator.Width-Lh, 0, Lh - 1, RS.separator.Height / 2), GraphicsUnit.Pixel);

        }

        /// <summary>
        /// Left empty so that nothing is erased before OnPaint's own Clear.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SIP = new Microsoft.WindowsCE.Forms.InputPanel();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.InputBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // SIP
            // 
            this.SIP.Enabled = true;
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Ok";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Cancel";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // InputBox
            // 
            this.InputBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.InputBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.InputBox.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.InputBox.Location = new System.Drawing.Point(0, 0);
            this.InputBox.Name = "InputBox";
            this.InputBox.Size = new System.Drawing.Size(240, 31);
            this.InputBox.TabIndex = 0;
            this.InputBox.Text = "textBox1";
            // 
            // TextInputDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.InputBox);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TextInputDialog";
            this.Text = "TextInputDialog";
            this.ResumeLayout(false);

        }
	}
}
