/*
 * Builds a container element whose children come from the XML node's child nodes, with an optional
 * selection overlay, rotation and grid layout. The constructor hooks ItemAdded so that each child
 * element is given a skin and is Init'd with this panel's ListenerPool as it is added. Init
 * therefore runs base.Init first and adds the children after it. Reload rebuilds the events and
 * children from the same node through GlobalContainer.Invoke.
 */
using System;
using ThrottleLibrary.model.macros;
using System.Xml;
using ThrottleLibrary.Util;
using ThrottleLibrary.model.inst;
using ThrottleLibrary.model.style;
using ThrottleLibrary.model.effects;
using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.model.layout;

namespace ThrottleLibrary.model.macros
{
	public class Panel : IMacro, Reloadable
	{
		private Image selImg;

		#region LAYOUT Stuff

		/// <summary>
		/// A flag that indicates how the columns or rows are increased if there's enough space
		/// </summary>
		Layout.LAYOUT Layout;

		#endregion
		public Panel(XmlNode node, PageContainerWrapper GlobalContainer)
			:base(node, GlobalContainer)
		{
			InnerInvalidate = false;
			// Panels default to Block display, unlike the Inline default of other elements.
			Display = DisplayProperty.Block;
			ItemAdded += new TLIteamAddedHandler(Panel_ItemAdded);
		}

		public override void SetProperty(PROPERTIES property, String value)
		{
			if (property == PROPERTIES.Transparency)
			{
				try
				{
					int v = Int32.Parse(value);
					// Divides by VGACompat to undo the scaling that a Set action applies. For
					// example, Set(Transparency,128) with a factor of 2 arrives as 256 and gives
					// 128.
					Transparency = (byte)(v / Config.Current.VGACompat);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				base.SetProperty(property, value);
			}
		}

		/**
		 * Init the objects, be sure to call it after you created the object!
		 */
		public override void Init(ListenerPool lp)
		{
			base.Init(lp);
			if (Display == DisplayProperty.Icon)
			{
				// Icon display adds a ZoomEffect on this panel.
				new ZoomEffect(this);
			}
			// The selection overlay fills the panel and stays hidden until the status is Pressed
			// or Selected. It is added before the children.
			if (Skin.SelImage != null && Display != DisplayProperty.Inline)
			{
				selImg = new Image();
				selImg.Dock = Dock.Full;
				selImg.Picture = Skin.SelImage;
				selImg.Visible = false;
				StatusChanged += new TLStatusChangedEventHandler(Panel_StatusChanged);
				Add(selImg);
			}

			// An explicit size turns clipping on and autosize off.
			if (Width != 0 || Height != 0)
			{
				Clip = true;
				AutoSize = false;
			}
			if (Node.Attributes["rotate"] != null)
			{
				try
				{
					Rotation = float.Parse(Config.Current.parse(Node.Attributes["rotate"].InnerText), Tools._NumberFormatInfo);
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine("" + e);
				}
			}
			// Children are added after base.Init has set ListenerPool, which Panel_ItemAdded
			// passes on to each child.
			Add(Tools.GetComponents(FlowStatements.Filter(Node.ChildNodes, Config.Current), GlobalContainer));
			
			int c = 1, r = 1, marginx=0, marginy=0;
			if (Node.Attributes["layout"] != null)
			{
				Layout = (Layout.LAYOUT)Enum.Parse(typeof(Layout.LAYOUT),Config.Current.parse(Node.Attributes["layout"].InnerText),true);
			}
			if (Node.Attributes["rows"] != null)
			{
				r = Int32.Parse(Config.Current.parse(Node.Attributes["rows"].Value).ReplaceSpecial().ToString());
				// A negative rows value switches to a one-column layout, though a cols attribute
				// read next replaces that count.
				if (r < 0)
				{
					r = 0;
					c = 1;
					Layout = layout.Layout.LAYOUT.Cols;
				}
			}
			if (Node.Attributes["cols"] != null)
			{
				c = Int32.Parse(Config.Current.parse(Node.Attributes["cols"].Value).ToString());
			}
			if (Node.Attributes["marginX"] != null)
			{
				marginx = Int32.Parse(Config.Current.parse(Node.Attributes["marginX"].Value).ToString());
			}
			if (Node.Attributes["marginY"] != null)
			{
				marginy = Int32.Parse(Config.Current.parse(Node.Attributes["marginY"].Value).ToString());
			}
			// Only Cols and Rows create a Grid; any other layout leaves LayoutHandler as it was.
			switch (this.Layout)
			{
				case layout.Layout.LAYOUT.Cols:
					LayoutHandler = new Grid(this, 0, c, marginx, marginy);
					break;
				case layout.Layout.LAYOUT.Rows:
					LayoutHandler = new Grid(this, r, 0, marginx, marginy);
					break;
			}
			
		}


		private void Panel_StatusChanged(RootObject sender, TLStatusChangedArgs args)
		{
			
			if (selImg != null)
			{
				selImg.Visible = (args.NewState == States.Pressed || args.NewState == States.Selected);
			}
		}

		private void Panel_ItemAdded(RootObject sender, IContainer.TLItemAddedArgs args)
		{
			if (args.Item is IMacro)
			{
				IMacro m = (IMacro)args.Item;
				// A child still on the base skin gets a clone of this panel's skin, and the clone
				// is told whether this panel is Inline.
				if (m.Skin.IsBase)
				{
					m.Skin = TLSkin.CloneSkin(Skin, Display == DisplayProperty.Inline);
				}
				m.Init(ListenerPool);
			}
		}
		#region Reloadable Membres

		public virtual void Reload()
		{
			// pReload is run through GlobalContainer.Invoke.
			GlobalContainer.Invoke(new PageContainerWrapper.VoidDelegate(pReload));
		}

		private void pReload()
		{
			try
			{
				System.Diagnostics.Debug.WriteLine("Reloading: " + Items.Count);
				// Removes from the end so indices stay valid while items are removed. The selection
				// overlay stays, beneath the children added again.
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					RootObject m = Items[i];
					if (m == selImg) continue;
					Remove(m);
					m.Dispose();
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Debug.WriteLine("Expcetion reloading: " + e);
			}
			// The old events are released before new ones are built from the node. The children
			// are then created again and Init'd through Panel_ItemAdded.
			Events.Dispose();

			Events = Event.GetEvents(Node, ListenerPool);
			Add(Tools.GetComponents(FlowStatements.Filter(Node.ChildNodes, Config.Current), GlobalContainer));
		}


		#endregion
	}

}
