/*
 * Shows a modal dialog for editing the stock list and update settings. It works on its own Config
 * instance: each control edits that object directly, and the object is saved when the dialog
 * closes with OK, which is also the result preset in the constructor. LoadContents rebuilds the
 * controls from the config, and adding or deleting a stock changes config.stocks and calls it
 * again. Sizes are divided by Scale so padding and the delete icon follow the dialog's scale.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ThrottleControls.Controls;
using ThrottleControls;
using ThrottleControls.Dialog;

namespace TLStocks
{
	class StocksConfig : TLDialog
	{
		/// <summary>
		/// One collapsible panel per stock: a row with the symbol and a delete button, then
		/// quantity and price rows whose text boxes write straight into the Stock they were built
		/// from.
		/// </summary>
		private class StockContainer : TLDropDownPanel
		{
			public Stock stock;
			public TLLabel label = new TLLabel();
			public TLButton delete = new TLButton();
			public TLTextBox ammount = new TLTextBox();
			public TLTextBox price = new TLTextBox();

			public StockContainer( Stock stock, float Scale )
			{
				this.Text = stock.Name;
				this.stock = stock;
				TLHorizontalPanel p = new TLHorizontalPanel();
				p.PaddingX = (int) ( 6 / Scale );
				p.PaddingY = (int) ( 6 / Scale );

				Add( p );

				p.Add( label );
				p.Add( delete );
				// The delete button carries its Stock in Tag so delete_Clicked can remove that
				// exact object.
				delete.Tag = stock;
				delete.Picture = StocksConfig.delete;
				label.Text = stock.Symbol;

				p = new TLHorizontalPanel();
				p.PaddingX = (int) ( 6 / Scale );
				p.PaddingY = (int) ( 6 / Scale );
				Add( p );

				TLLabel tllb;
				tllb = new TLLabel();
				tllb.Text = "Quantity";
				p.Add( tllb ) ;
				p.Add( ammount );
				p.Resized += new EventHandler( tlhp_Resized );

				p = new TLHorizontalPanel();
				p.PaddingX = (int)( 6 / Scale );
				p.PaddingY = (int)( 6 / Scale );
				Add( p );

				tllb = new TLLabel();
				tllb.Text = "Price";
				p.Add( tllb );
				p.Add( price );
				p.Resized += new EventHandler( tlhp_Resized );
				
				ammount.Value = stock.Ammount.ToString();
				price.Value = stock.Price.ToString( Config.NumberFormatInfo );
				ammount.Changed += new EventHandler( ammount_Changed );
				price.Changed += new EventHandler( price_Changed );

				Resized += new EventHandler( StockContainer_Resized );
			}

			/// <summary>
			/// Splits the row width equally; 200 pixels with a label and a text box gives 100 each.
			/// </summary>
			private void tlhp_Resized( object sender, EventArgs e )
			{
				TLContainer tlc = sender as TLContainer;
				foreach ( TLControl tlctl in tlc.Controls )
				{
					tlctl.Width = tlc.Width / tlc.Controls.Count;
				}
			}

			/// <summary>
			/// Text that does not parse as an integer is replaced by the last good value, so the
			/// Stock keeps a valid amount.
			/// </summary>
			private void ammount_Changed( object sender, EventArgs e )
			{
				try {
					stock.Ammount = Int32.Parse( ( sender as TLTextBox ).Value );
				}
				catch( Exception )
				{
					( sender as TLTextBox ).Value = stock.Ammount.ToString();
				}
			}

			/// <summary>
			/// Parses with Config.NumberFormatInfo, the format used to save the price to XML; on
			/// failure the box reverts to the stored price.
			/// </summary>
			private void price_Changed( object sender, EventArgs e )
			{
				try
				{
					stock.Price = Single.Parse( ( sender as TLTextBox ).Value, Config.NumberFormatInfo );
				}
				catch ( Exception )
				{
					( sender as TLTextBox ).Value = stock.Price.ToString( Config.NumberFormatInfo );
				}
			}

			/// <summary>
			/// Leaves room for the delete button beside the symbol label.
			/// </summary>
			private void StockContainer_Resized( object sender, EventArgs e )
			{
				label.Width = Width - delete.Width - 2 * PaddingY;
			}
		}

		/// <summary>
		/// Built once from the resource and shared by every dialog and StockContainer.
		/// </summary>
		public static Bitmap delete = null;

		/// <summary>
		/// Returns a copy sized by dividing by scale, so a 32×32 image with scale 2 becomes 16×16,
		/// and disposes the source bitmap, which callers must not use afterwards.
		/// </summary>
		static Bitmap ScaleImage( Bitmap bm, float scale )
		{
			Bitmap bm2 = new Bitmap( (int) ( bm.Width / scale ), (int) ( bm.Height / scale ) );
			Graphics g = Graphics.FromImage( bm2 );
			g.DrawImage( bm, new Rectangle( 0, 0, bm2.Width, bm2.Height ), new Rectangle( 0, 0, bm.Width, bm.Height ), GraphicsUnit.Pixel );
			g.Dispose();
			bm.Dispose();
			return bm2;
		}

		private TLLabel updateEveryLabel;
		private TLComboBox updateTime;
		private Config config;

		public StocksConfig()
		{
			MainPanel.PaddingX = (int) ( 10 / Scale );
			MainPanel.PaddingY = (int) ( 10 / Scale );
			
			config = new Config();

			if ( delete == null )
			{
				delete = ScaleImage( StockResources.delete, Scale );
			}

			// Preset to OK, so unless Cancel_Click changes it, closing the dialog saves the
			// changes.
			DialogResult = DialogResult.OK;

			this.Load += new EventHandler( StocksConfig_Load );
			this.Closed += new EventHandler( StocksConfig_Closed );

			// Menu
			this.Menu = new MainMenu();
			MenuItem mi = new MenuItem();
			mi.Text = "OK";
			mi.Click += new EventHandler( Ok_Click );
			this.Menu.MenuItems.Add( mi );

			mi = new MenuItem();
			mi.Text = "Cancel";
			mi.Click += new EventHandler( Cancel_Click );
			this.Menu.MenuItems.Add( mi );
		}

		private void Ok_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void Cancel_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Saving here lets Stocks reload the file right after ShowDialog returns.
		/// </summary>
		private void StocksConfig_Closed( object sender, EventArgs e )
		{
			if ( DialogResult == DialogResult.OK )
			{
				config.Save();
			}
		}

		private void StocksConfig_Load( object sender, EventArgs e )
		{
			LoadContents();
		}

		/// <summary>
		/// Makes a combo box entry whose Value is the text the combo box reports, here a minute
		/// count.
		/// </summary>
		private TLLabel NewLabel( String Text, String Value )
		{
			return new TLLabel() { Text = Text, Value = Value, PaddingY = (int) ( 10 / Scale ), PaddingX = (int) ( 10 / Scale ) };
		}

		/// <summary>
		/// Clears and recreates every control from config, which lets add and delete just call it
		/// again; the bold font is shared by the settings panel and each stock panel.
		/// </summary>
		private void LoadContents()
		{
			Font f = new Font( FontFamily.GenericSansSerif, 11, FontStyle.Bold );

			MainPanel.Controls.Clear();

			TLDropDownPanel dp = new TLDropDownPanel();
			dp.MarginX = (int) ( 10 / Scale );
			dp.MarginY = (int) ( 10 / Scale );
			MainPanel.Add( dp );

			dp.Text = "Settings";
			dp.Font = f;

			// Fill settings

			updateEveryLabel = new TLLabel();
			updateEveryLabel.Text = "Update every...";

			updateTime = new TLComboBox();
			// Values are minutes; Never is -1, which makes Stocks detach from the update timer.
			updateTime.Add( NewLabel( "Never", "-1" ) );
			updateTime.Add( NewLabel( "5 minutes", "5" ) );
			updateTime.Add( NewLabel( "15 minutes", "15" ) );
			updateTime.Add( NewLabel( "30 minutes", "30" ) );
			updateTime.Add( NewLabel( "1 hour", "60" ) );
			updateTime.Add( NewLabel( "2 hours", "120" ) );
			// Setting Value before attaching Changed keeps this initial selection from writing
			// back into config.
			updateTime.Value = config.UpdateTime.ToString();
			updateTime.Changed += new EventHandler( updateTime_Changed );

			dp.Add( updateEveryLabel );
			dp.Add( updateTime );

			TLCheckBox tlchb = new TLCheckBox();
			tlchb.Text = "Update only between 9 and 18";
			// The checkbox value is bool text such as "True", which intelupdate_Changed parses
			// back.
			tlchb.Value = config.IntelUpdate.ToString();
			tlchb.Changed += new EventHandler( intelupdate_Changed );

			dp.Add( tlchb );

			TLLabel tllb = new TLLabel();
			tllb.Text = "* Stock values are shown with a 15 minutes delay";
			tllb.Font = new Font( Font.Name, 8, FontStyle.Regular );

			dp.Add( tllb );

			// Fill stocks
			TLHorizontalPanel tlhp = new TLHorizontalPanel();
			tlhp.Resized += new EventHandler( tlhp_Resized );
			tlhp.PaddingX = (int) ( 10 / Scale );

			// The Add stock input sits alone in its row, ahead of the stock panels.
			TLAdvancedInput tlai = new TLAdvancedInput();
			tlai.Value = "Add stock";
			tlai.Clicked += new MouseEventHandler( tlai_Clicked );
			tlhp.Add( tlai );

			MainPanel.Add( tlhp );

			StockContainer sc;
			// One panel per stock in list order, each delete button wired to delete_Clicked.
			foreach ( Stock s in config.stocks )
			{
				sc = new StockContainer( s, Scale );
				sc.Font = f;
				MainPanel.Add( sc );
				sc.delete.Clicked += new MouseEventHandler( delete_Clicked );
			}
		}

		private void intelupdate_Changed( object sender, EventArgs e )
		{
			TLCheckBox tlchb = (TLCheckBox)sender;
			config.IntelUpdate = Boolean.Parse( tlchb.Value );
		}

		private void updateTime_Changed( object sender, EventArgs e )
		{
			config.UpdateTime = Int32.Parse( ( sender as TLControl ).Value );
		}

		/// <summary>
		/// Removes the Stock carried in the button's Tag by reference, then rebuilds the view.
		/// </summary>
		private void delete_Clicked( object sender, MouseEventArgs e )
		{
			config.stocks.Remove( ( sender as TLControl ).Tag as Stock );
			LoadContents();
		}

		/// <summary>
		/// Asks for a symbol and adds a stock of 1 share at price 0 named after it; if the server
		/// answers, the current VALUE becomes the buy price and FULLNAME the name.
		/// </summary>
		private void tlai_Clicked( object sender, MouseEventArgs e )
		{
			TextInputDialog tlid = new TextInputDialog();
			if ( tlid.ShowDialog() == DialogResult.OK )
			{
				Stock s = new Stock();
				s.Name = tlid.Value;
				s.Ammount = 1;
				s.Price = 0;
				s.Symbol = tlid.Value;

				bool cached = false;

				// save is false so this single-symbol lookup does not overwrite the cache file; a
				// failed request sets cached to true, which keeps the defaults.
				List<StocksData> lsd = StocksData.getStocks( new string[] { tlid.Value }, ref cached, false);
				if ( lsd != null && lsd.Count > 0 && !cached )
				{
					try
					{
						// An unparseable VALUE keeps the price at 0.
						s.Price = Single.Parse( lsd[ 0 ].get( StocksData.VALUE ), Config.NumberFormatInfo );
					}
					catch ( Exception )
					{
					}
					s.Name = lsd[ 0 ].get( StocksData.FULLNAME );
				}

				config.stocks.Add( s );
				LoadContents();
			}
			tlid.Dispose();
		}

		/// <summary>
		/// Splits the inner width equally; 240 wide with PaddingX 10 and one control gives 220.
		/// </summary>
		private void tlhp_Resized( object sender, EventArgs e )
		{
			TLContainer tlc = sender as TLContainer;
			int width = ( tlc.Width - tlc.PaddingX * 2 ) / tlc.Controls.Count;

			foreach ( TLControl tlctl in tlc.Controls )
			{
				tlctl.Width = width;
			}
		}
	}
}
