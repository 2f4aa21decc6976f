/*
 * Builds a UI element from an XML node, applies its size, anchor, dock, visibility and other
 * attributes, and wires its mouse input to the scripted events the node declares. The constructor
 * reads the attributes that need no listener pool and registers the element by name in a static
 * registry shared by every instance. Init must then be called with a ListenerPool to read the
 * remaining attributes and hook up events. Swipes are detected by pairing the point stored on
 * mouse down with the point on mouse up. The static ExecuteAction parses text commands of the form
 * name:Action(args), finds the target in the registry and moves, fades, sets, toggles, reloads or
 * runs it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.Util;
using ThrottleLibrary.model.style;
using System.Diagnostics;
using ThrottleLibrary.model.physics;
using ThrottleLibrary.model.physics.movements;
using ThrottleLibrary.model.macros;

namespace ThrottleLibrary.model
{
	/**
	 * The base class of all ui componentes
	 */
	public class IMacro : ThrottleLibrary.model.inst.Panel
	{
		/// <summary>
		/// Changeables that the visible attribute depends on. Each is registered with the listener
		/// pool and re-evaluates visibility when it changes, and each is released again on dispose.
		/// </summary>
		private List<Changeable> changes;
		private PageContainerWrapper globalContainer;
		internal XmlNode Node;
		public Dictionary<string, string> ClickTag;
		private TLSkin skin;
		private ListenerPool listenerPool;
		private EventWrapper events;
		/**
		 * The name for reference
		 */
		private String name;

		/// <summary>
		/// Registry from name to element, shared across all instances and filled by the Name
		/// setter. The first element to claim a name keeps it until it renames or is disposed.
		/// </summary>
		private static Dictionary<String, IMacro> objects;

		/**
		 * A string identifieing the macro
		 */
		private string hashCode;


		public PageContainerWrapper GlobalContainer
		{
			get { return globalContainer; }
		}

		/// <summary>
		/// Creates the registry and installs the script handler once, before any instance exists,
		/// so that event actions can reach ExecuteAction and FindObject.
		/// </summary>
		static IMacro()
		{
			objects = new Dictionary<String, IMacro>();
			ThrottleLibrary.Componentes.Events.Action.ScriptHandler = new ScriptHandlerImpl();
		}

		private class ScriptHandlerImpl : ThrottleLibrary.Componentes.Events.Action.BasicObjectScriptHandler
		{
			#region ScriptHandler Membres

			public void ExecuteAction(string param)
			{
				IMacro.ExecuteAction(param);
			}

			public object FindObject(string name)
			{
				return IMacro.FindObject(name);
			}

			#endregion
		}

		/// <summary>
		/// Reverses what Init and the constructor attached. Changeables stop notifying, setting
		/// Name to null drops the registry entry, and the mouse handlers and events are released.
		/// </summary>
		private void IMacro_Disposed(RootObject sender, TLEventArgs args)
		{
			//unregister notifications from changeables
			if (changes != null)
			{
				foreach (Changeable c in changes)
				{
					c.UnregisterUpdate(ListenerPool);
					c.Changed -= new ThrottleChangedEventHandler(c_Changed);
				}
			}
			Name = null;
			MouseDown -= new TLMouseEventHandler(IMacro_MouseDown);
			MouseMove -= new TLMouseEventHandler(IMacro_MouseMove);
			MouseUp -= new TLMouseEventHandler(IMacro_MouseUp);
			if (Events != null)
			{
				Events.Dispose();
			}
		}

		/**
		 * Init the objects, be sure to call it after you created the object!
		 */
		public virtual void Init(ListenerPool lp)
		{
			ListenerPool = lp;
		
			// Events are built from the node only when none were set already, so a caller that
			// assigned Events beforehand keeps them.
			if (Events == null)
			{
				Events = Event.GetEvents(Node, ListenerPool);
			}
			// Initing is raised before any attribute below is read.
			Events.RaiseEvent(Event.EventNames.Initing, this);

			int width = 0;
			int height = 0;
			if (Node.Attributes["height"] != null)
			{
                try
                {
                    // The parsed value is scaled by VGACompat; for example, height 50 with a
                    // factor of 2 gives 100. Any parse failure leaves height at 0.
                    int h = Config.Current.VGACompat * Int32.Parse(Config.Solve(Node.Attributes["height"].InnerText).ReplaceSpecial().ToString());
                    // A negative height is an offset from the main container's height. With a
                    // container of 320 and h of -40 the element gets 280, and the resize handler
                    // keeps that gap whenever the container changes.
                    if (h < 0)
                    {
                        NegativeHeight = h;
                        GlobalContainer.MainContainer.Resized += new TLResizedEventHandler(MainContainer_Resized);
                        height = GlobalContainer.MainContainer.Height + h;
                    }
                    else
                    {
                        height = h;
                    }
                }
                catch (Exception)
                {
                }
			}
			if (Node.Attributes["width"] != null)
			{
				try
				{
                    width = Config.Current.VGACompat * Int32.Parse(Config.Solve(Node.Attributes["width"].InnerText).ReplaceSpecial().ToString());
				}
				catch (Exception) { }
			}
			if (Node.Attributes["anchor"] != null)
			{
				try
				{
                    String v = Config.Solve(Node.Attributes["anchor"].InnerText).ReplaceSpecial().ToString();
					// Anchor is a comma separated list of flag names, matched ignoring case and
					// OR-ed together, for example "right,bottom".
					String[] a = v.Split(',');
					Anchor anchor = Anchor.None;
					foreach (String s in a)
					{
						anchor |= (Anchor)Enum.Parse(typeof(Anchor), s, true);
					}
					Anchor = anchor;
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.ToString(), "Error getting anchor");
				}
			}
			// Width or height left at 0 when the attribute is missing or fails to parse. Sized after
			// the anchor is set, so that a right, bottom or centre anchor places it by its size.
			Resize(width, height);

			if (Node.Attributes["dock"] != null)
			{
				try
				{
                    String d = Config.Solve(Node.Attributes["dock"].InnerText).ReplaceSpecial().ToString();
					Dock = (Dock)Enum.Parse(typeof(Dock), d, true);
				}
				catch (Exception)
				{
				}
			}



			if (Node.Attributes["visible"] != null)
			{
				try
				{
                    // ReplaceSpecial reports the changeables the expression depends on, so that
                    // later changes can run this parse again in c_Changed.
                    Visible = bool.Parse(Node.Attributes["visible"].InnerText.ReplaceSpecial(out changes, ListenerPool).ToString());
					//register notifications from changeables
					foreach (Changeable c in changes)
					{
						c.RegisterUpdate(ListenerPool);
						c.Changed += new ThrottleChangedEventHandler(c_Changed);
					}
				}
				catch (Exception)
				{
				}
			}


			if (Node.Attributes["cached"] != null)
			{
				try
				{
					HasCache = bool.Parse(Config.Solve(Node.Attributes["cached"].InnerText));
				}
				catch (Exception)
				{
				}
			}

			if (Node.Attributes["display"] != null)
			{
				// This parse sits outside any try, so an unknown display name throws out of Init
				// before the mouse handlers below are attached.
				Display = (DisplayProperty)Enum.Parse(typeof(DisplayProperty), Config.Solve(Node.Attributes["display"].InnerText), true);
			}

			// Mouse down is hooked for its own event or for any swipe, because swipes need the
			// start point it records.
			if (Events.ContainsEvent(Event.EventNames.OnMouseDown) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeLeft) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeRight) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeDown) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeUp)
				)
			{
				MouseDown += new TLMouseEventHandler(IMacro_MouseDown);
			}
			if (Events.ContainsEvent(Event.EventNames.OnMouseMove))
			{
				MouseMove += new TLMouseEventHandler(IMacro_MouseMove);
			}
			// Mouse up is hooked for its own event or for any swipe, where the end point is
			// compared with the start point.
			if (Events.ContainsEvent(Event.EventNames.OnMouseUp) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeLeft) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeRight) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeDown) ||
				Events.ContainsEvent(Event.EventNames.OnSwipeUp)
				)
			{
				MouseUp += new TLMouseEventHandler(IMacro_MouseUp);
			}
						
		}

		/// <summary>
		/// Re-reads the whole visible attribute whenever one of its changeables reports a change.
		/// </summary>
		private void c_Changed(Changeable sender, ThrottleChangedEventsArgs args)
		{
            Visible = bool.Parse(Node.Attributes["visible"].InnerText.ReplaceSpecial().ToString());
		}

		/// <summary>
		/// Keeps the offset taken in Init; for example, a container growing to 400 with an offset
		/// of -40 gives a height of 360.
		/// </summary>
		private void MainContainer_Resized(RootObject sender, TLResizedEventArgs args)
		{
			Height = GlobalContainer.MainContainer.Height + NegativeHeight;
		}

		/// <summary>
		/// Offset from the main container's height. It is set only when the height attribute is
		/// negative and stays int.MaxValue otherwise.
		/// </summary>
		int NegativeHeight = int.MaxValue;
		

		public IMacro(XmlNode node, PageContainerWrapper GlobalContainer)
		{
			globalContainer = GlobalContainer;
			// A Page with AutoUnload off keeps the given node itself, while every other element
			// keeps the node returned by DummyXML.ImportNode.
			if (this is model.macros.Page && !((model.macros.Page)this).AutoUnload)
			{
				Node = node;
			}
			else
			{
				Node = DummyXML.ImportNode(node);
			}
			if (Node.Attributes["name"] != null)
			{
				// Assigning Name also registers the element in the shared registry.
				Name = Config.Current.parse(Node.Attributes["name"].InnerText);
			}

			if (Node.Attributes["rowspan"] != null)
			{
				try
				{
                    RowSpan = Int32.Parse(Node.Attributes["rowspan"].InnerText.ReplaceSpecial().ToString());
				}
				catch (Exception) { }
			}

			if (Node.Attributes["colspan"] != null)
			{
				try
				{
                    ColSpan = Int32.Parse(Node.Attributes["colspan"].InnerText.ReplaceSpecial().ToString());
				}
				catch (Exception) { }
			}			
			
			if (Node.Attributes["transparency"] != null)
			{
				try
				{
					Transparency = byte.Parse(Config.Solve(Node.Attributes["transparency"].InnerText).ToString());
				}
				catch (Exception) { }
			}

			if (Node.Attributes["skin"] != null)
			{
				skin = TLSkin.GetSkin(Config.Current.parse(Node.Attributes["skin"].InnerText));
			}
			// Dispose undoes the registrations, and Load attaches the click handler.
			Disposed += new TLEventHandler(IMacro_Disposed);
			Load += new TLEventHandler(IMacro_Load);
		}

		private void IMacro_Load(RootObject sender, TLEventArgs args)
		{
			// Click is attached only once the element loads, not at construction.
			Click += new TLMouseEventHandler(IMacro_Click);
		}

		/// <summary>
		/// Raises OnMouseUp, then, unless the args are already handled, checks swipes for any
		/// element other than an unlocked Widget. Each direction compares the drag from the mouse
		/// down point with 30 times VGACompat: with a factor of 1, a press at x 100 released at x
		/// 60 moves 40 to the left and raises OnSwipeLeft. A diagonal drag can pass two tests, and
		/// the later one sets Handled.
		/// </summary>
		private void IMacro_MouseUp(RootObject sender, TLMouseEventArgs args)
		{
			Events.RaiseEvent(Event.EventNames.OnMouseUp, this);
			if (!args.Handled)
			{
				if (!(this is model.macros.Widget) || ((model.macros.Widget)this).Locked)
				{
					if (Events.ContainsEvent(Event.EventNames.OnSwipeLeft))
					{
						if (mouseDown.X - args.Point.X > 30 * Config.Current.VGACompat)
						{
							args.Handled = Events.RaiseEvent(Event.EventNames.OnSwipeLeft, this);
						}
					}
					if (Events.ContainsEvent(Event.EventNames.OnSwipeRight))
					{
						if (-mouseDown.X + args.Point.X > 30 * Config.Current.VGACompat)
						{
							args.Handled = Events.RaiseEvent(Event.EventNames.OnSwipeRight, this);
						}
					}
					if (Events.ContainsEvent(Event.EventNames.OnSwipeDown))
					{
						if (-mouseDown.Y + args.Point.Y > 30 * Config.Current.VGACompat)
						{
							args.Handled = Events.RaiseEvent(Event.EventNames.OnSwipeDown, this);
						}
					}
					if (Events.ContainsEvent(Event.EventNames.OnSwipeUp))
					{
						if (mouseDown.Y - args.Point.Y > 30 * Config.Current.VGACompat)
						{
							args.Handled = Events.RaiseEvent(Event.EventNames.OnSwipeUp, this);
						}
					}
				}
			}
		}
		
		private void IMacro_MouseMove(RootObject sender, TLMouseEventArgs args)
		{
			args.Handled = Events.RaiseEvent(Event.EventNames.OnMouseMove, this);
		}
		
		/// <summary>
		/// When any swipe event exists and the args are not already handled, stores the start point
		/// for IMacro_MouseUp and marks the press handled.
		/// </summary>
		private void IMacro_MouseDown(RootObject sender, TLMouseEventArgs args)
		{
			Events.RaiseEvent(Event.EventNames.OnMouseDown, this);
			if (!args.Handled)
			{
				if (Events.ContainsEvent(Event.EventNames.OnSwipeLeft) ||
					Events.ContainsEvent(Event.EventNames.OnSwipeRight) ||
					Events.ContainsEvent(Event.EventNames.OnSwipeDown) ||
					Events.ContainsEvent(Event.EventNames.OnSwipeUp)
					)
				{
					Debug.WriteLine("Handling item gestures!");
					mouseDown = args.Point;
					args.Handled = true;
				}
			}
		}

		/// <summary>
		/// Point of the last mouse down that started a possible swipe; IMacro_MouseUp reads it.
		/// </summary>
		Point mouseDown = Point.Empty;

		private void IMacro_Click(RootObject sender, TLMouseEventArgs args)
		{
			// ClickTag is handed to the OnClick event along with the element.
			args.Handled = Events.RaiseEvent(Event.EventNames.OnClick, this, ClickTag);
		}

		public TLSkin Skin
		{
			get
			{
				// Falls back to the root skin when no skin was named, and caches that result.
				if (skin == null)
				{
					skin = TLSkin.GetRoot();
				}
				return skin;
			}
			set { skin = value; }
		}

		public ListenerPool ListenerPool
		{
			get { return listenerPool; }
			set { listenerPool = value; }
		}

		/**
		 * Gets the page that is the parent of this object
		 */
		public Page Page
		{
			get
			{
				// Walks up the parent chain until it finds a Page, and returns null when no
				// ancestor is a Page.
				RootObject ro = this;
				while (ro != null && !(ro is Page))
				{
					ro = ro.Parent;
				}
				return (ThrottleLibrary.model.macros.Page)ro;
			}
		}

		public EventWrapper Events
		{
			get { return events; }
			set { events = value; }
		}

		public String Name
		{
			get { return name; }
			set
			{
				// Drops the old registry entry only if it points to this element, then registers
				// the parsed new name only if that name is free. A duplicate name therefore leaves
				// the first owner in place and this element unregistered. Null clears the name.
				if (name != "" &&
					name != null &&
					objects.ContainsKey(name) &&
					objects[name] == this
					)
				{
					objects.Remove(name);
				}
				if (value != null)
				{
					name = Config.Current.parse(value);
					if (name != null)
					{
						if (!objects.ContainsKey(name))
						{
							objects[name] = this;
						}
					}
				}
				else
				{
					name = null;
				}
			}
		}
		
		public virtual bool GetStatus()
		{
			return true;
		}

		DisplayProperty display = DisplayProperty.Inline;
		
		public DisplayProperty Display
		{
			get { return display; }
			set { display = value;}
		}
		
		public static IMacro FindObject(String name)
		{
			// Returns null for an unknown name.
			if (objects.ContainsKey(name))
			{
				return objects[name];
			}
			return null;
		}

		public enum DisplayProperty
		{
			Block,
			Inline,
			Icon
		}

		#region Cambio de Propiedades

		public enum PROPERTIES
		{
			Name,
			X,
			Y,
			Width,
			Height,
			Visible,
			MoveLock,
			Lock,
			Cache,
			Transparency
		}

		public virtual void SetProperty(PROPERTIES property, String value)
		{
			// Values arrive as text and are parsed per property. Name, Lock, MoveLock and
			// Transparency change nothing here, and a bad number or boolean throws.
			switch (property)
			{
				case PROPERTIES.X:
					X = Int32.Parse(value);
					break;
				case PROPERTIES.Y:
					Y = Int32.Parse(value);
					break;
				case PROPERTIES.Width:
					Width = Int32.Parse(value);
					break;
				case PROPERTIES.Height:
					Height = Int32.Parse(value);
					break;
				case PROPERTIES.Visible:
					Visible =  Boolean.Parse(value);
					break;
				case PROPERTIES.Lock:
				case PROPERTIES.MoveLock:
					break;
				case PROPERTIES.Cache:
					HasCache =  Boolean.Parse(value);
					break;				
			}
		}

		public virtual Object GetProperty(PROPERTIES property)
		{
			switch (property)
			{
				case PROPERTIES.X:
					return X;
				case PROPERTIES.Y:
					return Y;
				case PROPERTIES.Width:
					return Width;
				case PROPERTIES.Height:
					return Height;
				case PROPERTIES.Name:
					return Name;
				case PROPERTIES.Visible:
					return Visible;
			}
			// Properties without a getter here yield an empty string, which Complement cannot
			// parse as a boolean.
			return "";
		}

		public void SetProperty(string property, string value)
		{
			// Property names match the enum ignoring case, and an unknown name throws.
			SetProperty((PROPERTIES)Enum.Parse(typeof(PROPERTIES), property, true), value);
		}

		public object GetProperty(string property)
		{
			return GetProperty((PROPERTIES)Enum.Parse(typeof(PROPERTIES), property, true));
		}

		#endregion

		#region Acciones

		public enum ACTIONS
		{
			Set,
			Refresh,
			Reload,
			RefreshRectangle,
			Add,
			Complement,
			BringToFront,
			GoTo,
			GoToRelative,
			GoToX,
			GoToY,
			GoToXTime,
			GoToYTime,
			GoToTime,
			GoToRelativeTime,
			FadeIn,
			FadeOut,
			Run
		}

		public static void ExecuteAction(String s){
			// Parses text such as "box:GoTo(10,20)". The part before the first colon is the object
			// name and the part up to the first parenthesis is the action. The rest, for example
			// "10,20)", keeps its closing parenthesis until each case strips it. Any failure while
			// parsing or running is caught and logged.
			try
			{
				String[] Command = new String[] { s.Substring(0, s.IndexOf(":")), s.Substring(s.IndexOf(":") + 1, s.Length - s.IndexOf(":") - 1) };
				String objName = Command[0];
				int paren = Command[1].IndexOf("(");
				Command = new String[] { Command[1].Substring(0, paren), Command[1].Substring(paren + 1, Command[1].Length - paren - 1) };
				ACTIONS action = (ACTIONS)Enum.Parse(typeof(ACTIONS), Command[0], true);
				IMacro obj;
				Movement mov;
				int x, y;
				FadeMovement fm;
				

				switch (action)
				{
					case ACTIONS.GoTo:
					case ACTIONS.GoToRelative:
					case ACTIONS.GoToX:
					case ACTIONS.GoToY:
					case ACTIONS.GoToXTime:
					case ACTIONS.GoToYTime:
					case ACTIONS.GoToTime:
					case ACTIONS.GoToRelativeTime:
						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						// Strips the ")" and splits the rest, so "10,20,500)" becomes three
						// arguments.
						Command = Command[1].Substring(0, Command[1].Length - 1).Split(',');
						mov = new GoToMovement(obj);
						// Default duration is 300, replaced by the last argument of the Time
						// variants: GoToTime(10,20,500) or GoToXTime(10,500) gives 500.
						int tm = 300;
						switch (action)
						{
							case ACTIONS.GoToTime:
							case ACTIONS.GoToRelativeTime:
								if (Command.Length > 2)
								{
									tm = Int32.Parse(Command[2]);
								}
								break;
							case ACTIONS.GoToXTime:
							case ACTIONS.GoToYTime:
								if (Command.Length > 1)
								{
									tm = Int32.Parse(Command[1]);
								}
								break;

						}

						// Coordinates are scaled by VGACompat. The relative forms add to the
						// current position, and the single-axis forms keep the other axis where it
						// is. With a factor of 2, GoToRelative(5,0) on an object at x 40 targets x
						// 50.
						switch (action)
						{
							case ACTIONS.GoToRelative:
							case ACTIONS.GoToRelativeTime:
								x = Int32.Parse(Command[0]);
								y = Int32.Parse(Command[1]);
								mov.TargetX = obj.X + Config.Current.VGACompat * x;
								mov.TargetY = obj.Y + Config.Current.VGACompat * y;
								break;
							case ACTIONS.GoTo:
							case ACTIONS.GoToTime:
								x = Int32.Parse(Command[0]);
								y = Int32.Parse(Command[1]);
								mov.TargetX = Config.Current.VGACompat * x;
								mov.TargetY = Config.Current.VGACompat * y;
								break;
							case ACTIONS.GoToX:
							case ACTIONS.GoToXTime:
								x = Int32.Parse(Command[0]);
								mov.TargetX = Config.Current.VGACompat * x;
								mov.TargetY = obj.Y;
								break;
							case ACTIONS.GoToY:
							case ACTIONS.GoToYTime:
								y = Int32.Parse(Command[0]);
								mov.TargetX = obj.X;
								mov.TargetY = Config.Current.VGACompat * y;
								break;
						}
						mov.Time = tm;

						mov.Start();

						break;
					case ACTIONS.Refresh:
					case ACTIONS.RefreshRectangle:
						// Both actions invalidate the whole object and then refresh its container.
						IMacro toRefresh = FindObject(objName);
						if (toRefresh == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						toRefresh.Invalidate();
						toRefresh.GlobalContainer.Refresh();
						break;

					case ACTIONS.FadeIn:
						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						// Fade in sets the object fully transparent and visible, then moves it to
						// 255 over a time of 500.
						fm = new FadeMovement(obj);
						fm.Time = 500;
						fm.TargetTransparency = 255;
						obj.Transparency = 0;
						obj.Visible = true;
						fm.Start();
						break;

					case ACTIONS.FadeOut:
						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						// Fade out moves from the current transparency to 0 over a time of 500 and
						// leaves Visible untouched.
						fm = new FadeMovement(obj);
						fm.Time = 500;
						fm.TargetTransparency = 0;
						fm.Start();
						break;

					case ACTIONS.Reload:
						obj = FindObject(objName);
						// A null or non-reloadable result does nothing.
						if (obj is Reloadable)
						{
							((Reloadable)obj).Reload();
							obj.Invalidate();
						}
						break;
					case ACTIONS.Set:
						Command = Command[1].Split(',');
						try
						{
							// Scales a numeric value, so "Set(X,10)" with a factor of 2 sets X to
							// "20". A non-numeric value such as "true" is passed on after the ")"
							// is stripped.
							Command[1] = (Config.Current.VGACompat * Int32.Parse(Command[1].Substring(0, Command[1].Length - 1))).ToString();
						}
						catch (Exception)
						{
							Command[1] = Command[1].Substring(0, Command[1].Length - 1);
						}

						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						obj.SetProperty(Command[0], Command[1]);
						break;
					case ACTIONS.Add:
						Command = Command[1].Split(',');
						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						// Reads the current value and adds the scaled amount: "Add(Y,5)" with a
						// factor of 2 on a Y of 30 gives 40.
						obj.SetProperty(Command[0], (Int32.Parse(obj.GetProperty(Command[0]).ToString()) + Config.Current.VGACompat * Int32.Parse(Command[1].Substring(0, Command[1].Length - 1))).ToString());
						break;

					case ACTIONS.Complement:
						// Complement takes one argument: "Visible)" becomes "Visible", and that
						// property's boolean is inverted.
						Command[1] = Command[1].Substring(0, Command[1].Length - 1);
						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}

						obj.SetProperty(Command[1], (!Boolean.Parse(obj.GetProperty(Command[1]).ToString())).ToString());
						break;
					case ACTIONS.BringToFront:
						obj = FindObject(objName);
						if (obj == null)
						{
							Debug.WriteLine("Object " + objName + " not found!");
							return;
						}
						// Removing and re-adding the object puts it at the end of its parent's
						// item list.
						obj.Parent.Items.Remove(obj);
						obj.Parent.Items.Add(obj);
						break;
					case ACTIONS.Run:
						obj = FindObject(objName);
						// An Animation runs directly. For any other object, every child Animation
						// is loaded in one pass, and only after that are they all run.
						if (obj is Animation)
						{
							((Animation)obj).Run();
						}
						else if (obj != null)
						{
							foreach (RootObject r in obj.Items)
							{
								if (r is Animation)
								{
									((Animation)r).LoadAnimation();
								}
							}
							foreach (RootObject r in obj.Items)
							{
								if (r is Animation)
								{
									((Animation)r).Run();
								}
							}
						}
						break;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString(),"Error executing action "+s);
			}
		}

		#endregion


		/**
		 * A string identifieing the macro
		 */
		public String HashCode
		{
			get { return hashCode; }
			set { hashCode = value; }
		}

		/**
		 * Returns the HashCode
		 */
		public override string ToString()
		{
			// Gives the HashCode when one is set, and the base text otherwise.
			if (HashCode != null)
			{
				return HashCode;
			}
			else
			{
				return base.ToString();
			}
		}
	}
}
