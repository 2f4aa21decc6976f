using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ThrottleLibrary.model;
using ThrottleLibrary.model.physics;
using ThrottleLibrary.Util;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The window of the launcher. It holds the pages of the theme (MainContainer, one showing at
    /// a time) over the background, with the theme's global elements over them (TopLayer). Each
    /// cycle it paints what changed into its back buffer and shows it; pointer and keys go to the
    /// top layer first, then the page, and the clicks they queue are raised after the release.
    /// </summary>
    public class PageContainerWrapper : Control
    {
        public delegate void VoidDelegate();

        private model.inst.Page root = new model.inst.Page();
        private model.inst.Image backgroundItem = new model.inst.Image();
        private model.inst.Panel mainContainer = new model.inst.Panel();
        private model.inst.Panel topLayer = new model.inst.Panel();
        private model.macros.Page currentPage;
        private List<model.macros.Page> pages = new List<model.macros.Page>();
        private ListenerPool pool = new ListenerPool();
        private Bitmap backBuffer, background;
        private TLGraphics backGraphics;
        private Image backgroundPicture;
        private System.Windows.Forms.Timer cycle = new System.Windows.Forms.Timer();
        private List<RootObject> hiddenOverlays = new List<RootObject>();
        private int frames, fps;
        private long fpsTicks;

        public event EventHandler PageChanged;
        public event EventHandler Updated;
        public event EventHandler Closed;

        /// <summary>
        /// Builds the theme whose configuration element is given (Config.Current must be its
        /// Config): its pages go to MainContainer, its other elements to TopLayer. The background
        /// is the picture of the path, or the skin's when the path is empty.
        /// </summary>
        public PageContainerWrapper(XmlNode configuration, string backgroundPath)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            if (!string.IsNullOrEmpty(backgroundPath))
            {
                ThrottleImage picture = ImageFactory.GetInstanceUnwrapped(Tools.ParsePath(backgroundPath));
                if (picture != null) backgroundPicture = picture.Bitmap;
            }
            if (backgroundPicture == null && Config.Current.skin != null)
                backgroundPicture = Config.Current.skin.backgroundImage;

            root.FullUpdate = true;
            backgroundItem.AutoSize = false;
            backgroundItem.ClickTransparent = true;
            mainContainer.AutoSize = false;
            topLayer.AutoSize = false;
            root.Add(backgroundItem);
            root.Add(mainContainer);
            root.Add(topLayer);
            backgroundItem.Dock = ThrottleLibrary.model.Dock.Full;
            mainContainer.Dock = ThrottleLibrary.model.Dock.Full;
            topLayer.Dock = ThrottleLibrary.model.Dock.Full;

            // The pages come first, so that the global elements find the page showing.
            List<RootObject> components = Tools.GetComponents(FlowStatements.Filter(configuration.ChildNodes, Config.Current), this);
            foreach (RootObject ro in components)
            {
                model.macros.Page page = ro as model.macros.Page;
                if (page == null) continue;
                mainContainer.Add(page);
                page.Init(pool);
                page.Dock = ThrottleLibrary.model.Dock.Full;
                page.Visible = false;
                pages.Add(page);
            }
            if (pages.Count > 0) CurrentPage = pages[0];
            foreach (RootObject ro in components)
            {
                if (ro is model.macros.Page) continue;
                topLayer.Add(ro);
                if (ro is IMacro) ((IMacro)ro).Init(pool);
            }
            root.DoLoad();

            cycle.Interval = 40;
            cycle.Tick += new EventHandler(cycle_Tick);
            cycle.Start();
        }

        public IContainer MainContainer { get { return mainContainer; } }
        public IContainer TopLayer { get { return topLayer; } }

        /// <summary>
        /// The background as drawn behind the pages, the size of the window.
        /// </summary>
        public Image Background
        {
            get
            {
                if (background == null) MakeBackground();
                return background;
            }
        }

        /// <summary>
        /// The page showing; setting it shows another page.
        /// </summary>
        public model.macros.Page CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (value == currentPage) return;
                if (currentPage != null)
                {
                    currentPage.Visible = false;
                    currentPage.SetShown(false);
                }
                currentPage = value;
                currentPage.X = 0;
                currentPage.Visible = true;
                currentPage.SetShown(true);
                root.Invalidate();
                if (PageChanged != null) PageChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hides the visible elements of the top layer but for rows scrolled directly, until
        /// ShowOverlays.
        /// </summary>
        public void HideOverlays()
        {
            foreach (RootObject ro in topLayer.Items)
            {
                if (ro.Visible && !(ro is model.inst.Image) && !(ro is IContainer && ((IContainer)ro).PhysicsHandler is DirectMovementHandler))
                {
                    hiddenOverlays.Add(ro);
                    ro.Visible = false;
                }
            }
        }

        public void ShowOverlays()
        {
            foreach (RootObject ro in hiddenOverlays)
                ro.Visible = true;
            hiddenOverlays.Clear();
        }

        /// <summary>
        /// Paints everything, background, page and top layer, into g.
        /// </summary>
        public void Cycle(ITLGraphics g)
        {
            g.Clip = new Region(root.Bounds);
            root.Action_Paint(new TLPaintEventArgs(g, Point.Empty));
        }

        private void MakeBackground()
        {
            background = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (Graphics g = Graphics.FromImage(background))
            {
                g.Clear(Color.Black);
                if (backgroundPicture != null)
                    g.DrawImage(backgroundPicture, 0, 0, background.Width, background.Height);
            }
            backgroundItem.Picture = new PictureWrapper(background);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Width <= 0 || Height <= 0) return;
            if (backGraphics != null) backGraphics.Dispose();
            if (backBuffer != null) backBuffer.Dispose();
            backBuffer = new Bitmap(Width, Height);
            // With hardware acceleration the window paints through the hardware renderer.
            backGraphics = GlobalSettings.UseDirectDraw ? new OGLGraphics(Graphics.FromImage(backBuffer)) : new TLGraphics(Graphics.FromImage(backBuffer));
            background = null;
            root.Resize(Width, Height);
            MakeBackground();
            // The root starts dirty over an empty area: one render clears that, so that the
            // invalidation marks the whole window.
            root.Render(backGraphics);
            root.Invalidate();
        }

        /// <summary>
        /// Paints what changed into the back buffer and shows it.
        /// </summary>
        private void cycle_Tick(object sender, EventArgs e)
        {
            if (backGraphics == null) return;
            Region painted = root.Render(backGraphics);
            if (GlobalSettings.ShowFPS)
            {
                frames++;
                if (Environment.TickCount - fpsTicks >= 1000)
                {
                    fps = frames;
                    frames = 0;
                    fpsTicks = Environment.TickCount;
                }
                backGraphics.Graphics.ResetClip();
                backGraphics.Graphics.DrawString(fps + " fps", Font, Brushes.Yellow, 2, 2);
            }
            if (painted != null)
            {
                Invalidate();
                if (Updated != null) Updated(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (backBuffer != null)
                e.Graphics.DrawImage(backBuffer, 0, 0);
        }

        private TLMouseEventArgs Args(MouseEventArgs e)
        {
            return new TLMouseEventArgs(new Point(e.X, e.Y), e.Button);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            root.Action_MouseDown(Args(e));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            root.Action_MouseMove(Args(e));
        }

        /// <summary>
        /// The release, then the clicks it queued, the topmost first, until one is handled.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            TLMouseEventArgs args = Args(e);
            root.Action_MouseUp(args);
            foreach (RootObject ro in args.Handlers.ToArray())
                if (ro.DoClick()) break;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            root.Action_KeyDown(new TLKeyEventArgs(e.KeyData));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            root.Action_KeyUp(new TLKeyEventArgs(e.KeyData));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                cycle.Dispose();
                if (Closed != null) Closed(this, EventArgs.Empty);
                root.Dispose();
                pool.Dispose();
                if (backGraphics != null) backGraphics.Dispose();
                if (backBuffer != null) backBuffer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
