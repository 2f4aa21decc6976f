using System;
using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.model.style;

namespace ThrottleLibrary.model.macros
{
    /// <summary>
    /// A row owns an inner panel that holds its items; the row itself masks it and the physics
    /// handler moves it to scroll.
    /// </summary>
    public class Row : IMacro
    {
        /// <summary>
        /// Row specific layout. Default is ROWs
        /// </summary>
        private model.layout.Layout.LAYOUT Layout = model.layout.Layout.LAYOUT.Rows;
        /// <summary>
        /// Row Scrolling mode. Default, NONE
        /// </summary>
        public model.physics.Handler.SCROLLINGMODE ScrollingMode = physics.Handler.SCROLLINGMODE.None;
        /// <summary>
        /// Transparency
        /// </summary>
        public TRANSPARENCYMODE Transparency = TRANSPARENCYMODE.Auto;
        /// <summary>
        /// Transparency mode
        /// </summary>       
        public enum TRANSPARENCYMODE
        {
            Auto,
            None,
            Fake,
            True,
        }
        /// <summary>
        /// The inner panel of the row.
        /// <code>
        /// Its Width is decided by the outer panel or masked by it.
        /// Its Height is decided by the inner ocmponents or spcified when scrolling.
        /// </code>
        /// </summary>
        public model.inst.Panel InnerPanel = new model.inst.Panel();

        /// <summary>
        /// Kept as a string so it can be handed unchanged to SetProperty on child macros, both now
        /// and when they are added later.
        /// </summary>
        private string lockState = "false";

        /// <summary>
        /// Reads the definition of the View from an XML Node
        /// </summary>
        /// <param name="node">An XML node from the XML defining it.</param>
        /// <param name="GlobalContainer"></param>
        public Row(System.Xml.XmlNode node, Util.PageContainerWrapper GlobalContainer)
            : base(node, GlobalContainer)
        {


            // Presses on the inner panel are re-raised as the row's own events, so handlers
            // attached to the row see them with the row as sender.
            InnerPanel.MouseDown += new TLMouseEventHandler(InnerPanel_MouseDown);
            InnerPanel.MouseUp += new TLMouseEventHandler(InnerPanel_MouseUp);
        }

        private void InnerPanel_MouseUp(RootObject sender, TLMouseEventArgs args)
        {
            this.Events.RaiseEvent(Event.EventNames.MouseUp, this);
        }

        private void InnerPanel_MouseDown(RootObject sender, TLMouseEventArgs args)
        {
            this.Events.RaiseEvent(Event.EventNames.MouseDown, this);
        }



        public override void Init(ThrottleLibrary.Util.ListenerPool lp)
        {
            

            // The base Init has to run first, since the code below reads Node, Skin and
            // FindObject, all of which the base class supplies.
            base.Init(lp);
            AutoSize = false;
            Clip = true;
            
            //Read attributes

            if (Node.Attributes["scrollingmode"] != null)
            {
                ScrollingMode = (model.physics.Handler.SCROLLINGMODE)Enum.Parse(typeof(model.physics.Handler.SCROLLINGMODE),
                   Util.Config.Current.parse(Node.Attributes["scrollingmode"].InnerText), true);
            }
            if (Node.Attributes["transparency"] != null)
            {
                Transparency = (TRANSPARENCYMODE)Enum.Parse(typeof(TRANSPARENCYMODE),
                     Util.Config.Solve(Node.Attributes["transparency"].InnerText), true);
            }
            // Auto is resolved here, once and for all, from the global setting, so later checks
            // such as EnsureBuffer only ever see True or Fake.
            if (Transparency == TRANSPARENCYMODE.Auto)
            {
                Transparency = Util.Config.Current.truetrasparency ? TRANSPARENCYMODE.True : TRANSPARENCYMODE.Fake;
            }


            bool paged = false;

            //Create a new scrolling handler and get the Inner panel into it
            switch (ScrollingMode)
            {
                case global::ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.Kinetic:
                    {
                        PhysicsHandler = new physics.KineticHandler(InnerPanel, this);
                        break;
                    }
                case global::ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.WheelOfFortune:
                    {
                        PhysicsHandler = new physics.KineticHandler(InnerPanel, this);
                        break;
                    }
                case global::ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.Static:
                    {
                        PhysicsHandler = new physics.BasicMovementHandler(InnerPanel, this);
                        break;
                    }
                case global::ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.Direct:
                    {
                        PhysicsHandler = new physics.DirectMovementHandler(InnerPanel, this);
                        break;
                    }
                case global::ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.Paged:
                    {
                        // Paged mode is remembered so the layout built further down can be given a
                        // reference to the row.
                        paged = true;
                        //we need to do things a little diferently
                        physics.PagedScrolling par;
                        PhysicsHandler = par = new physics.PagedScrolling(InnerPanel, this);
                        //also, the background item
                        if (Node.Attributes["backgrounditem"] != null)
                        {
                            par.BoundedItem = FindObject(Node.Attributes["backgrounditem"].InnerText);
                        }

                        break;
                    }
            }
            // Subscribed before any items are added, so every child macro added below gets a skin
            // and an Init call through this handler.
            InnerPanel.ItemAdded += new IContainer.TLIteamAddedHandler(InnerPanel_ItemAdded);
            //Set size limiters
            if (Node.Attributes["height"] != null)
            {
                // A height of "*" stores int.MinValue. The check in Both_Resized that grows the
                // inner panel to the row height therefore never applies, and only scrolling-mode
                // None clamps it.
                if ((Util.StateHelper.ReplaceSpecial(Node.Attributes["height"].InnerText)).ToString() == "*")
                {
                    Height = int.MinValue;
                    InnerPanel.Height = Height;
                }
                else
                    InnerPanel.Height = Util.Config.Current.VGACompat * Height;
            }
            else if (Node.Attributes["minheight"] != null)
            {
                // Minimum height is scaled by VGACompat; for example, minheight 40 with VGACompat
                // 2 gives 80. The row then grows with its content through
                // InnerPanel_Check_Resized.
                Height = Util.Config.Current.VGACompat * int.Parse(Util.StateHelper.ReplaceSpecial(Node.Attributes["minheight"].InnerText).ToString());
                InnerPanel.Resized += new TLResizedEventHandler( InnerPanel_Check_Resized);
            }
            else
            {
                // Without a height attribute, the row takes its height from its content and only
                // ever grows.
                InnerPanel.Resized += new TLResizedEventHandler(InnerPanel_Check_Resized);
            }
            //Active this when background image is set
            if (Skin.RowBackImage != null)
            {
                inst.Image imgBack = new global::ThrottleLibrary.model.inst.Image();
                imgBack.Picture = Skin.RowBackImage;
                imgBack.Dock = Dock.Full;
                this.Add(imgBack);
            }
            //Handle width
            InnerPanel.Resized += Both_Resized;
            this.Resized += Both_Resized;
            


            // The inner panel is added to the row before its own items are filled in.
            Add(InnerPanel);

            //Add items
            foreach (RootObject ro in Tools.GetComponents(Util.FlowStatements.Filter(Node.ChildNodes,Util.Config.Current), GlobalContainer))
            {

                InnerPanel.Add(ro);
            }
           

            //Init layout
            int cols = 1, rows = 1, mgx = 0, mgy = 0;
            if (Node.Attributes["layout"] != null)
            {
                Layout = (model.layout.Layout.LAYOUT)Enum.Parse(typeof(model.layout.Layout.LAYOUT),
                    Util.Config.Current.parse(Node.Attributes["layout"].InnerText), true);
            }
            if (Node.Attributes["rows"] != null)
            {
                rows = int.Parse((Util.StateHelper.ReplaceSpecial(Util.Config.Current.parse(Node.Attributes["rows"].Value))).ToString());
                // A negative row count switches to a single-column Cols layout. This only holds if
                // no layout attribute is set and no cols attribute later overrides cols.
                if (rows < 0)
                {
                    rows = 0;
                    cols = 1;
                    Layout = layout.Layout.LAYOUT.Cols;
                }

            }
            if (Node.Attributes["cols"] != null)
            {
                cols = int.Parse((Util.StateHelper.ReplaceSpecial(Util.Config.Current.parse(Node.Attributes["cols"].Value))).ToString());
                
            }
            if (Node.Attributes["marginX"] != null)
            {
                mgx = int.Parse(Util.Config.Current.parse(Node.Attributes["marginX"].Value));
            }
            if (Node.Attributes["marginY"] != null)
            {
                mgy = int.Parse(Util.Config.Current.parse(Node.Attributes["marginY"].Value));
            }

            switch (Layout) 
            {
                case model.layout.Layout.LAYOUT.Rows:
                    {                        
                        layout.Rows ltrows;
                        if (paged)
                        {
                            // In paged mode the layout receives the row, which it does not receive
                            // otherwise.
                            InnerPanel.LayoutHandler = ltrows = new model.layout.Rows(InnerPanel, rows, mgx, mgy, this);
                        }
                        else
                        {
                            InnerPanel.LayoutHandler = ltrows = new model.layout.Rows(InnerPanel, rows, mgx, mgy);
                        }
                        //specific settings
                        if (Node.Attributes["mincolwidth"] != null)
                        {
                            ltrows.MinColWidth = Util.Config.Current.VGACompat * int.Parse(Util.StateHelper.ReplaceSpecial(Node.Attributes["mincolwidth"].InnerText).ToString());
                            System.Diagnostics.Debug.WriteLine("MinColWidth: " + ltrows.MinColWidth);
                        }
                        //apply to panel is done on init that automatically recognize it is a row
                    }
                    break;                
                case model.layout.Layout.LAYOUT.Grid:
                    {
                        if (paged)
                        {
                            InnerPanel.LayoutHandler = new model.layout.Grid(InnerPanel, rows, cols, mgx, mgy, this);
                        }
                        else
                        {
                            InnerPanel.LayoutHandler = new model.layout.Grid(InnerPanel, rows, cols, mgx, mgy);
                        }
                        break;
                    }
                case model.layout.Layout.LAYOUT.Cols:
                    {
                        if (paged)
                        {
                            // Cols is a Grid with 0 rows, so the row count is left to the number
                            // of items.
                            InnerPanel.LayoutHandler = new model.layout.Grid(InnerPanel, 0, cols, mgx, mgy, this);
                        }
                        else
                        {
                            InnerPanel.LayoutHandler = new model.layout.Grid(InnerPanel, 0, cols, mgx, mgy);
                        }
                        break;
                    }
               
            }
            // Only the Free layout has no layout handler assigned above; for it, the inner panel
            // invalidates itself.
            InnerPanel.InnerInvalidate = (Layout == model.layout.Layout.LAYOUT.Free);
            
        }

        public override void SetProperty(PROPERTIES property, string value)
        {
            // Lock is stored and pushed down to every macro already in the panel. Items added
            // later get it through InnerPanel_ItemAdded.
            if (property == PROPERTIES.Lock)
            {
                lockState = value;
                foreach (RootObject ro in InnerPanel.Items)
                {
                    if (ro is IMacro)
                    {
                        (ro as IMacro).SetProperty(property, value);
                    }
                }
            }
            else
            {
                base.SetProperty(property, value);
            }
        }
        public override object GetProperty(PROPERTIES property)
        {
            if (property == PROPERTIES.Lock)
            {
                return lockState;
            }
            return base.GetProperty(property);
        }

        private void InnerPanel_ItemAdded(RootObject sender, IContainer.TLItemAddedArgs args)
        {
            if (args.Item is IMacro)
            {
                IMacro macro = (IMacro)args.Item;
                // A child keeps its own skin unless it has none or only the base skin. In that
                // case it gets a clone of the row's skin, flagged when the row is displayed
                // inline.
                if (macro.Skin == null || macro.Skin.IsBase)
                    macro.Skin = TLSkin.CloneSkin(Skin, Display == DisplayProperty.Inline);
                macro.Init(ListenerPool);
                // If the item is a widget, pass on the row's lock state
                if (macro is model.macros.Widget)
                {
                    // Only widgets inherit the lock state when they are added; other macros
                    // receive it only through SetProperty.
                    macro.SetProperty(IMacro.PROPERTIES.Lock, lockState);
                }
            }
        }        

        /// <summary>
        /// Runs when either the row or the inner panel resizes. The inner panel is kept at least as
        /// tall as the row.
        /// </summary>
        void Both_Resized(RootObject sender, TLResizedEventArgs args)
        {
            
            if (InnerPanel.Height < Height)
            {
                InnerPanel.Height = Height;
            }
            //if inbounds, no autosize
            if (ScrollingMode == ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.None)
            {
                // With no scrolling, nothing can bring overflow into view, so the inner panel is
                // clipped to the row size and auto-sizing is turned off.
                if (InnerPanel.Height > Height || InnerPanel.Width > Width)
                {
                    InnerPanel.AutoSize = false;
                    if (InnerPanel.Height > Height)
                    {
                        InnerPanel.Height = Height;
                    }
                    if (InnerPanel.Width > Width)
                    {
                        InnerPanel.Width = Width;
                    }
                }
                else
                {
                    InnerPanel.AutoSize = true;
                }
            }
            else
            {
                InnerPanel.AutoSize = true;
            }
            EnsureBuffer();
        }

        void EnsureBuffer()
        {
            // A cache is used only when content overflows and can scroll, and the row is not in
            // True transparency.
            InnerPanel.HasCache = ((InnerPanel.Height > Height || InnerPanel.Width > Width) && Transparency != TRANSPARENCYMODE.True && ScrollingMode!= ThrottleLibrary.model.physics.Handler.SCROLLINGMODE.None );
        }

        private void InnerPanel_Check_Resized(RootObject sender, TLResizedEventArgs args)
        {
            // The row only ever grows to fit the inner panel; it never shrinks back.
            Height = Math.Max(Height, InnerPanel.Height);
        }


   }

} 
