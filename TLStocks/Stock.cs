/*
 * Represents one holding as symbol, name, share count and buy price, and converts it to and from
 * attributes of a "stock" XML element; Load and Save use the same attribute names and number
 * format, so a saved element loads back to the same values.
 */
using System;
using System.Xml;
using System.Globalization;

namespace TLStocks
{
	public class Stock
	{
		public string Symbol;
		public string Name;
		public int Ammount;
		public float Price;

		public void Load( XmlNode node )
		{
			// Every attribute must be present: a missing one makes the indexer return null, and
			// the read fails before the later fields are set.
			Symbol = node.Attributes[ "symbol" ].InnerText;
			Name = node.Attributes[ "name" ].InnerText;
			Ammount = Int32.Parse( node.Attributes[ "ammount" ].InnerText );
			Price = float.Parse( node.Attributes[ "price" ].InnerText, Config.NumberFormatInfo );
		}

		public XmlNode Save( XmlDocument doc )
		{
			XmlElement e = doc.CreateElement( "stock" );

			e.SetAttribute( "symbol", Symbol );
			e.SetAttribute( "name", Name );
			e.SetAttribute( "ammount", Ammount.ToString() );
			e.SetAttribute( "price", Price.ToString( Config.NumberFormatInfo ) );

			return e;
		}
	}
}
