/*
 * Base for on-screen objects that keep a rectangle in parent coordinates and route input, painting
 * and layout through handler lists. Input arrives through the Action_ methods, which check
 * visibility, hit area and ClickTransparent, track press and drag state, and raise the matching
 * events; a release without a drag adds the object to the event's Handlers list instead of raising
 * Click directly. Every change of position, size or visibility goes through Move, Resize or the
 * Visible setter, which record the old area with StoreDirtyState before changing fields and then
 * report rectangles through Invalidated. A renderer can gather those areas with AppendDirtyAreas
 * and clear the flag with CleanDirtyStatus. Dock and Anchor subscribe to the parent's Resized
 * event, and for anchors also to the object's own, and recompute position and size whenever either
 * fires.
 */
using System;
using ThrottleLibrary.model.effects;
using System.Drawing;

namespace ThrottleLibrary.model
{
    /// <summary>
    /// Holds position and size as separate integer fields. Bounds, Position, Left, Right, Top and
    /// Bottom are all computed from those fields on each read, and every write goes through Move or
    /// Resize so that dirty tracking and events stay in step.
    /// </summary>
    public abstract class RootObject : IDisposable
    {
        // DirtyRegion Utils
        private bool Dirty = true;
        /// <summary>
        /// Area the object covered before its latest change, grown by one pixel on each side; it is
        /// only meaningful while Dirty is true. Dirty starts true, so a new object counts as
        /// needing a draw before it has ever been cleaned.
        /// </summary>
        private Rectangle previousPosition = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Scratch rectangle reused by GetDirtyAreas to avoid building a new one per call; since
        /// Rectangle is a struct, callers receive a copy.
        /// </summary>
        private Rectangle auxRect = Rectangle.Empty;

        // Autosize
        private bool autoSize = true;
        // Transparency behaviour        
        private bool isTransparent = true;

        // Events
        private TLMouseEventHandler mouseDown;
        private TLMouseEventHandler mouseUp;
        private TLMouseEventHandler mouseMove;
        private TLMouseEventHandler mouseHold;
        private TLMouseEventHandler click;
        private TLKeyEventHandler keyDown;
        private TLKeyEventHandler keyUp;
        private TLPaintEventHandler paint;
        private TLPaintEventHandler beforePaint;
        private TLResizedEventHandler resized;
        private TLMovedEventHandler moved;
        private TLEventHandler load;
        private TLEventHandler visibilityChange;
        private TLInvalidatedEventHandler invalidated;
        private TLEventHandler disposed;
        private TLStatusChangedEventHandler statusChanged;

        // Event args used internally
        private TLMovedEventArgs MovedEventArgs = new TLMovedEventArgs(Point.Empty, Point.Empty);
        /// <summary>
        /// Shared argument objects reused on every Move and Resize, so a handler that keeps a
        /// reference will see its values overwritten by the next change.
        /// </summary>
        private TLResizedEventArgs trea = new TLResizedEventArgs(new Size(0, 0), new Size(0, 0));

        // Moving Support
        private bool MouseDownFlag, moving;
        /// <summary>
        /// Press location used as the origin when Action_MouseMove measures whether the drag
        /// threshold has been crossed.
        /// </summary>
        private Point MouseDownPoint = Point.Empty;

        // State
        private States PreviousState = States.Normal;
        /// <summary>
        /// PreviousState holds the status that was current when the press began, so Action_MouseUp
        /// can restore it after showing Pressed.
        /// </summary>
        private States status = States.Normal;

        // Auxiliar Variable
        private Point posAux = new Point(0, 0);
        /// <summary>
        /// Scratch rectangle refilled by the Bounds getter on each read.
        /// </summary>
        private Rectangle bounds = new Rectangle(0, 0, 0, 0);
        private bool clip;
        /// <summary>
        /// Region built lazily on the first clipped paint and reused afterwards to hold the
        /// narrowed clip.
        /// </summary>
        private Region aux;
        private bool clickTransparent;
        /// <summary>
        /// Internal so that other library code can read or set visibility without going through the
        /// Visible setter, which would invalidate and raise VisibilityChange.
        /// </summary>
        internal bool visible = true;
        private bool loaded = false;
        private Anchor anchor = Anchor.None;
        private Dock dock = Dock.None;
        private IContainer parent = null;

        private int x = 0;
        private int y = 0;
        private int width = 0;
        private int height = 0;

        /// <summary>
        /// Row and column spans both default to 1 and are only stored and returned by this class.
        /// </summary>
        private int rowSpan = 1;

        public int RowSpan
        {
            get { return rowSpan; }
            set { rowSpan = value; }
        }
        private int colSpan = 1;

        public int ColSpan
        {
            get { return colSpan; }
            set { colSpan = value; }
        }

        private ThrottleLibrary.model.effects.Transformation transformation;

        /// <summary>
        /// Before a new transformation is stored, the current one is told to revert its state, so
        /// replacing it, or setting null, undoes its effect first.
        /// </summary>
        internal ThrottleLibrary.model.effects.Transformation Transformation
        {
            get { return transformation; }
            set
            {
                if (transformation != null)
                    transformation.RevertState();
                transformation = value;
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public RootObject()
        {
        }

        /// <summary>
        /// Raises Disposed first and only then clears every handler field, so Disposed subscribers
        /// still run. Once the fields are cleared, a second call raises nothing, and the object no
        /// longer holds references to its subscribers.
        /// </summary>
        protected virtual void OnDisposed()
        {
            if (disposed != null)
            {
                disposed(this, new TLEventArgs());
            }
            this.mouseDown = null;
            this.mouseUp = null;
            this.mouseMove = null;
            this.mouseHold = null;
            this.click = null;
            this.keyDown = null;
            this.keyUp = null;
            this.paint = null;
            this.beforePaint = null;
            this.resized = null;
            this.moved = null;
            this.load = null;
            this.visibilityChange = null;
            this.invalidated = null;
            this.disposed = null;
            this.statusChanged = null;
        }

        #region EventHandlers
        /// <summary>
        /// Each add and remove accessor is marked Synchronized, so it runs under a lock on this
        /// instance while it combines or removes the delegate; raising the event reads the field
        /// without that lock.
        /// </summary>
        public event TLMouseEventHandler MouseDown
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.mouseDown = (TLMouseEventHandler)System.Delegate.Combine(this.mouseDown, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.mouseDown = (TLMouseEventHandler)System.Delegate.Remove(this.mouseDown, value);
            }
        }

        public event TLMouseEventHandler MouseUp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.mouseUp = (TLMouseEventHandler)System.Delegate.Combine(this.mouseUp, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.mouseUp = (TLMouseEventHandler)System.Delegate.Remove(this.mouseUp, value);
            }
        }

        public event TLMouseEventHandler MouseMove
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.mouseMove = (TLMouseEventHandler)System.Delegate.Combine(this.mouseMove, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.mouseMove = (TLMouseEventHandler)System.Delegate.Remove(this.mouseMove, value);
            }
        }

        public event TLMouseEventHandler MouseHold
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.mouseHold = (TLMouseEventHandler)System.Delegate.Combine(this.mouseHold, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.mouseHold = (TLMouseEventHandler)System.Delegate.Remove(this.mouseHold, value);
            }
        }

        public event TLMouseEventHandler Click
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.click = (TLMouseEventHandler)System.Delegate.Combine(this.click, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.click = (TLMouseEventHandler)System.Delegate.Remove(this.click, value);
            }
        }

        public event TLKeyEventHandler KeyDown
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.keyDown = (TLKeyEventHandler)System.Delegate.Combine(this.keyDown, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.keyDown = (TLKeyEventHandler)System.Delegate.Remove(this.keyDown, value);
            }
        }
        public event TLKeyEventHandler KeyUp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.keyUp = (TLKeyEventHandler)System.Delegate.Combine(this.keyUp, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.keyUp = (TLKeyEventHandler)System.Delegate.Remove(this.keyUp, value);
            }
        }

        public event TLPaintEventHandler Paint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.paint = (TLPaintEventHandler)System.Delegate.Combine(this.paint, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.paint = (TLPaintEventHandler)System.Delegate.Remove(this.paint, value);
            }
        }

        public event TLPaintEventHandler BeforePaint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.beforePaint = (TLPaintEventHandler)System.Delegate.Combine(this.beforePaint, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.beforePaint = (TLPaintEventHandler)System.Delegate.Remove(this.beforePaint, value);
            }
        }
        public event TLResizedEventHandler Resized
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.resized = (TLResizedEventHandler)System.Delegate.Combine(this.resized, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.resized = (TLResizedEventHandler)System.Delegate.Remove(this.resized, value);
            }
        }

        public event TLMovedEventHandler Moved
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.moved = (TLMovedEventHandler)System.Delegate.Combine(this.moved, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.moved = (TLMovedEventHandler)System.Delegate.Remove(this.moved, value);
            }
        }

        public event TLEventHandler Load
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.load = (TLEventHandler)System.Delegate.Combine(this.load, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.load = (TLEventHandler)System.Delegate.Remove(this.load, value);
            }
        }

        public event TLEventHandler VisibilityChange
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.visibilityChange = (TLEventHandler)System.Delegate.Combine(this.visibilityChange, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.visibilityChange = (TLEventHandler)System.Delegate.Remove(this.visibilityChange, value);
            }
        }

        public event TLInvalidatedEventHandler Invalidated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.invalidated = (TLInvalidatedEventHandler)System.Delegate.Combine(this.invalidated, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.invalidated = (TLInvalidatedEventHandler)System.Delegate.Remove(this.invalidated, value);
            }
        }

        public event TLEventHandler Disposed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.disposed = (TLEventHandler)System.Delegate.Combine(this.disposed, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.disposed = (TLEventHandler)System.Delegate.Remove(this.disposed, value);
            }
        }

        public event TLStatusChangedEventHandler StatusChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.statusChanged = (TLStatusChangedEventHandler)System.Delegate.Combine(this.statusChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.statusChanged = (TLStatusChangedEventHandler)System.Delegate.Remove(this.statusChanged, value);
            }
        }
        #endregion

        #region Control Methods
        /// <summary>
        /// True from an accepted press until the matching Action_MouseUp; Action_MouseMove,
        /// Action_MouseUp and Action_MouseHold all require it.
        /// </summary>
        internal bool MouseIsDown { get { return MouseDownFlag; } }
        #endregion

        #region Actions
        /// <summary>
        /// Resource hooks that do nothing in this class and report success.
        /// </summary>
        public virtual bool FreeResources() { return true; }
        public virtual bool LoadResources() { return true; }

        /// <summary>
        /// Clears Moving on every press, accepted or not. A press is accepted only when the object
        /// is visible, the point is inside Bounds, the object is not click-transparent and no
        /// earlier receiver has handled the event; it then shows Pressed, raises MouseDown and arms
        /// the drag logic. The return value is e.Handled, so it can be true even when this object
        /// ignored the press.
        /// </summary>
        public virtual bool Action_MouseDown(TLMouseEventArgs e)
        {
            Moving = false;
            if (this.Visible && Contains(e.Point) && !ClickTransparent && !e.Handled)
            {
                PreviousState = Status;
                Status = States.Pressed;
                if (mouseDown != null) mouseDown(this, e);
                // The press point is stored only after the handlers run.
                MouseDownPoint = new Point(e.Point.X, e.Point.Y);
                MouseDownFlag = true;
            }

            return e.Handled;
        }

        public bool Moving
        {
            get { return moving; }
            set { moving = value; }
        }
        /// <summary>
        /// Static, so one scale factor applies to the drag threshold of every object at once.
        /// </summary>
        public static int Multiply = 1;
        /// <summary>
        /// Handlers are reached only after an accepted press. MouseMove is raised only once the
        /// pointer has moved past the drag threshold. Before that, and after the press is released,
        /// the method returns false whatever the handlers set.
        /// </summary>
        public virtual bool Action_MouseMove(TLMouseEventArgs e)
        {
            if (MouseIsDown && !ClickTransparent)
            {
                // Moving stays true once set until mouse up. With Multiply 1 the threshold is 20
                // pixels on either axis: a press at (100,100) followed by a move to (115,121)
                // gives dx 15 and dy 21, so Moving becomes true.
                if (!Moving)
                    Moving = Math.Abs(MouseDownPoint.X - e.Point.X) > (20 * Multiply) ||
                        Math.Abs(MouseDownPoint.Y - e.Point.Y) > (20 * Multiply);

                if (mouseMove != null && Moving)
                {
                    mouseMove(this, e);
                    return e.Handled;
                }
            }
            return false;
        }

        /// <summary>
        /// Restores the status saved at press time and raises MouseUp. The release point is not
        /// tested against Bounds, so a release outside the object that follows a press without a
        /// drag still counts as a click. It returns true whether or not a press was active.
        /// </summary>
        public virtual bool Action_MouseUp(TLMouseEventArgs e)
        {
            if (MouseIsDown && !ClickTransparent)
            {
                Status = PreviousState;
                if (mouseUp != null) mouseUp(this, e);
                // A click is recognised only if no drag started and no MouseUp handler marked the
                // event handled.
                if (!Moving && !e.Handled)
                    Action_Clicked(e);
                // Both flags are reset after the handlers so that the handlers can still read
                // Moving.
                Moving = false;
                MouseDownFlag = false;
            }
            return true;
        }

        /// <summary>
        /// Does not raise Click here; it only adds this object to e.Handlers when Click has
        /// subscribers and the object accepts clicks.
        /// </summary>
        public bool Action_Clicked(TLMouseEventArgs e)
        {
            if (click != null && !ClickTransparent)
            {
                e.Handlers.Add(this);
            }
            return e.Handled;
        }

        /// <summary>
        /// Raises Click directly with a left-button event at Point.Empty, without checking Visible
        /// or ClickTransparent, for code that triggers a click from outside the mouse path.
        /// </summary>
        public bool DoClick()
        {
            TLMouseEventArgs e = new TLMouseEventArgs(Point.Empty, System.Windows.Forms.MouseButtons.Left);
            if (click != null)
                click(this, e);

            return e.Handled;
        }

        /// <summary>
        /// Fires only while the pointer is still inside Bounds during an accepted press; returns
        /// true when handlers ran.
        /// </summary>
        public bool Action_MouseHold(TLMouseEventArgs e)
        {
            if (mouseHold != null && !ClickTransparent && MouseDownFlag && Contains(e.Point))
            {
                mouseHold(this, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The point must be in the same coordinate space as X and Y, which are relative to the
        /// parent. Right and bottom edges are exclusive, as for Rectangle.Contains.
        /// </summary>
        public bool Contains(Point p)
        {
            return Bounds.Contains(p);
        }

        /// <summary>
        /// Key events reach a visible object that accepts input only if it has handlers. The return
        /// value reports that handlers ran, not whether they handled the key.
        /// </summary>
        public bool Action_KeyDown(TLKeyEventArgs e)
        {
            if (Visible && !ClickTransparent && keyDown != null)
            {
                keyDown(this, e);
                return true;
            }
            return false;
        }

        public bool Action_KeyUp(TLKeyEventArgs e)
        {
            if (Visible && !ClickTransparent && keyUp != null)
            {
                keyUp(this, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When true, Paint handlers draw with the clip narrowed to the object's bounds; when false
        /// they can draw outside them.
        /// </summary>
        public virtual bool Clip
        {
            get { return clip; }
            set { clip = value; }
        }

        public bool AutoSize
        {
            get { return autoSize; }
            set { autoSize = value; }
        }

        /// <summary>
        /// Paints only a visible object that has handlers and whose offset bounds satisfy
        /// ea.G.ClipContains. For a clipped object it saves the current clip, replaces it with that
        /// clip intersected with the offset bounds, paints, and then puts the saved clip back. It
        /// returns ea.Handled after painting and false when nothing was painted.
        /// </summary>
        public virtual bool Action_Paint(TLPaintEventArgs ea)
        {
            if (Visible)
            {
                if (paint != null)
                {
                    Rectangle r = Bounds;
                    // Bounds are parent-relative, so the caller's offset moves them into the
                    // drawing surface's space; for example, bounds (5,5,20,10) with offset
                    // (100,50) become (105,55,20,10).
                    r.Offset(ea.OffSet.X, ea.OffSet.Y);
                    if (ea.G.ClipContains(r))
                    {
                        if (Clip)
                        {
                            if (aux == null)
                                aux = new Region();
                            Region ClipAux = ea.G.Clip;
                            aux.MakeEmpty();
                            aux.Union(ClipAux);
                            aux.Intersect(r);
                            ea.G.Clip = aux;
                            paint(this, ea);
                            // Restoring the saved clip keeps the narrowed region from leaking into
                            // siblings drawn later with the same surface.
                            ea.G.Clip = ClipAux;
                        }
                        else
                        {
                            paint(this, ea);
                        }
                        return ea.Handled;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same visibility and clip test as Action_Paint but never narrows the clip, and
        /// always returns true.
        /// </summary>
        internal bool Action_BeforePaint(TLPaintEventArgs ea)
        {
            if (Visible)
            {
                if (beforePaint != null)
                {
                    Rectangle r = Bounds;
                    r.Offset(ea.OffSet.X, ea.OffSet.Y);
                    if (ea.G.ClipContains(r))
                    {
                        beforePaint(this, ea);
                    }
                }
            }
            return true;
        }

        public bool IsTransparent
        {
            get { return this.isTransparent; }
            set { this.isTransparent = value; }
        }

        /// <summary>
        /// Only objects marked not transparent add their offset bounds to the caller's region;
        /// transparent ones leave it unchanged.
        /// </summary>
        public virtual void AppendOpaqueAreas(Region region, Point offset)
        {
            if (!IsTransparent)
            {
                Rectangle r = this.Bounds;
                r.Offset(offset.X, offset.Y);
                region.Union(r);
            }
        }

        public bool ClickTransparent
        {
            get { return this.clickTransparent; }
            set { this.clickTransparent = value; }
        }

        /// <summary>
        /// Does nothing when the position is unchanged, so assigning the same X or Y raises no
        /// events.
        /// </summary>
        public void Move(int new_X, int new_Y)
        {
            int old_X = X, old_Y = Y;
            if (old_X != new_X || old_Y != new_Y)
            {
                // StoreDirtyState must run before the fields change, so the area recorded as
                // previously drawn is the old position. Invalidate then reports the new one.
                StoreDirtyState();
                this.x = new_X;
                this.y = new_Y;
                Invalidate();
                if (moved != null)
                {
                    // The shared args object is refilled in place before each Moved call.
                    MovedEventArgs.XOld = old_X;
                    MovedEventArgs.YOld = old_Y;
                    MovedEventArgs.XNew = new_X;
                    MovedEventArgs.YNew = new_Y;
                    moved(this, MovedEventArgs);
                }
            }
        }

        /// <summary>
        /// Mirrors Move: it returns early when the size is unchanged, records the old area before
        /// writing the fields, invalidates the new area and then raises Resized with the shared
        /// args object. No minimum is enforced, so zero or negative sizes are stored as given.
        /// </summary>
        public void Resize(int new_Width, int new_Height)
        {
            int old_Width = Width, old_Height = Height;
            if (old_Width != new_Width || old_Height != new_Height)
            {
                StoreDirtyState();
                this.width = new_Width;
                this.height = new_Height;

                Invalidate();
                if (resized != null)
                {
                    // Fills the shared args object's new_sz and old sizes in place before calling
                    // handlers.
                    trea.new_sz.Width = new_Width;
                    trea.new_sz.Height = new_Height;
                    trea.old.Width = old_Width;
                    trea.old.Height = old_Height;
                    resized(this, trea);
                }
            }
        }

        /// <summary>
        /// Handlers receive a new TLEventArgs rather than args, so the returned value is
        /// args.Handled from the caller.
        /// </summary>
        public virtual bool Action_VisibilityChanged(TLEventArgs args)
        {
            if (visibilityChange != null)
            {
                visibilityChange(this, new TLEventArgs());
            }
            return args.Handled;
        }

        public bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
        /// Raises Load at most once per object; Loaded is set before the handlers run, so a handler
        /// that calls DoLoad again does not raise Load a second time.
        /// </summary>
        public void DoLoad()
        {
            if (!Loaded)
            {
                this.loaded = true;
                Action_Load(new TLEventArgs());
            }
        }

        private bool Action_Load(TLEventArgs args)
        {
            if ((load != null))
            {
                load(this, new TLEventArgs());
            }
            return true;
        }

        /// <summary>
        /// Each set rewires the parent subscriptions at once. When no parent is set yet, the Parent
        /// setter does that wiring later.
        /// </summary>
        public Anchor Anchor
        {
            get { return anchor; }
            set
            {
                this.anchor = value;
                RegisterParentEvents();
            }
        }

        public Dock Dock
        {
            get { return dock; }
            set
            {
                this.dock = value;
                RegisterParentEvents();
            }
        }

        /// <summary>
        /// Subscribes the resize handlers that Dock and Anchor need and drops the parent
        /// subscription when neither is set. Removing a handler before adding it keeps repeated
        /// calls from stacking duplicates, since delegates with the same target and method compare
        /// equal.
        /// </summary>
        private void RegisterParentEvents()
        {
            if (Parent != null)
            {
                bool unregister = true;
                // Each handler is removed before it is added, so it is registered once.
                if (Dock != Dock.None)
                {
                    unregister = false;
                    // A docked object takes its size from the parent, so AutoSize is turned off
                    // and the dock layout is applied at once instead of waiting for the parent's
                    // next resize.
                    this.AutoSize = false;
                    Parent.Resized -= new TLResizedEventHandler(Parent_Resized);
                    Parent.Resized += new TLResizedEventHandler(Parent_Resized);
                    UpdateDockStatus();
                }
                // Anchoring also listens to the object's own Resized event, so a right or bottom
                // anchor keeps its far edge fixed when the object itself grows or shrinks.
                if (Anchor != Anchor.None)
                {
                    unregister = false;
                    this.Resized -= new TLResizedEventHandler(RootObject_Resized);
                    this.Resized += new TLResizedEventHandler(RootObject_Resized);
                    Parent.Resized -= new TLResizedEventHandler(Parent_Resized);
                    Parent.Resized += new TLResizedEventHandler(Parent_Resized);
                }
                // Reached only when both Dock and Anchor are None. The object's own Resized
                // subscription made for an earlier anchor is not removed here.
                if (unregister)
                    Parent.Resized -= new TLResizedEventHandler(Parent_Resized);
            }
        }

        /// <summary>
        /// Runs on the object's own resize. UpdateDockStatus recomputes the layout, which is a
        /// no-op when nothing differs, and UpdateAnchorStatus then shifts right or bottom anchors
        /// against the size change.
        /// </summary>
        void RootObject_Resized(RootObject sender, TLResizedEventArgs args)
        {
            UpdateDockStatus();
            UpdateAnchorStatus(args, true);
        }

        private void UnregisterParentEvents()
        {
            if (Parent != null)
                Parent.Resized -= new TLResizedEventHandler(Parent_Resized);
        }

        /// <summary>
        /// Builds a target position and applies it with one Move. For a right anchor the width
        /// change is added when the parent resized and subtracted when this object resized.
        /// Example: the parent grows from 300 to 320 wide with X at 200, so X becomes 220 and the
        /// gap to the parent's right edge is kept. If instead this object grows from 100 to 110
        /// wide at X 50, X becomes 40 and the right edge stays at 150.
        /// </summary>
        private void UpdateAnchorStatus(TLResizedEventArgs args, bool ThisResized)
        {
            if (args != null)
            {
                int _x = X;
                int _y = Y;
                if ((Anchor & Anchor.Right) == Anchor.Right)
                {
                    _x += (ThisResized ? -1 : 1) * (args.New.Width - args.Old.Width);
                }
                if ((Anchor & Anchor.Bottom) == Anchor.Bottom)
                {
                    _y += (ThisResized ? -1 : 1) * (args.New.Height - args.Old.Height);
                }
                // Center after everything, because it gets priority
                if (Parent != null)
                {
                    // Centering replaces the value computed above. With a parent 300 wide and an
                    // object 100 wide, _x = (300 - 100) / 2 = 100, and integer division drops the
                    // half pixel of an odd difference.
                    if ((Anchor & Anchor.CenterX) == Anchor.CenterX ||
                        (Anchor & Anchor.Center) == Anchor.Center)
                    {

                        _x = (Parent.Width - this.Width) / 2;
                        // For an auto-sized parent a centered position that would stick out is
                        // refused: a parent 80 wide and an object 100 wide give _x = -10, so the
                        // current X is kept.
                        if (Parent.AutoSize)
                        {
                            if (_x + this.Width > Parent.Width || _x < 0)
                                _x = X;
                        }
                    }
                    if ((Anchor & Anchor.CenterY) == Anchor.CenterY ||
                        (Anchor & Anchor.Center) == Anchor.Center)
                    {
                        _y = (Parent.Height - this.Height) / 2;
                        if (Parent.AutoSize)
                        {
                            if (_y + this.Height > Parent.Height || _y < 0)
                                _y = Y;
                        }
                    }
                }
                // Move returns early when the target equals the current position, so an anchor
                // update that changes nothing raises no events.
                Move(_x, _y);
            }
        }

        /// <summary>
        /// Width docking pins the object to the parent's left edge at full parent width, and height
        /// docking pins it to the top at full parent height. Full applies both.
        /// </summary>
        private void UpdateDockStatus()
        {
            if (Dock != Dock.None && Parent != null)
            {
                int _x = X;
                int _y = Y;
                int _width = Width;
                int _height = Height;

                if ((Dock & Dock.Width) == Dock.Width ||
                    (Dock & Dock.Full) == Dock.Full)
                {
                    _x = 0;
                    _width = Parent.Width;
                }
                if ((Dock & Dock.Height) == Dock.Height ||
                    (Dock & Dock.Full) == Dock.Full)
                {
                    _y = 0;
                    _height = Parent.Height;
                }
                // Change in this order!
                Move(_x, _y);
                // Resize can raise Resized, and on anchored objects RootObject_Resized then calls
                // UpdateDockStatus again. That nested pass finds the position and size already
                // set, so Move and Resize return early and the recursion stops.
                Resize(_width, _height);
            }
        }

        /// <summary>
        /// On a parent resize, anchors are applied first and docking second, so a docked axis ends
        /// up with the dock layout.
        /// </summary>
        private void Parent_Resized(RootObject sender, TLResizedEventArgs args)
        {
            UpdateAnchorStatus(args, false);
            UpdateDockStatus();
        }

        /// <summary>
        /// Setting a new parent always drops the subscription on the old one first. The special
        /// branch is entered only when the old parent is null, which means the new value is not
        /// null.
        /// </summary>
        public IContainer Parent
        {
            get { return parent; }
            set
            {
                if (this.parent != value)
                {
                    UnregisterParentEvents();
                    // For a first parent with a right or bottom anchor, the anchor shift is
                    // applied twice: once with ThisResized true for a change between zero and the
                    // object's own size, while Parent is still null so centering is skipped, and
                    // once with ThisResized false for a change between zero and the new parent's
                    // size.
                    if (this.parent == null && ((Anchor & Anchor.Right) == Anchor.Right || (Anchor & Anchor.Bottom) == Anchor.Bottom))
                    {
                        TLResizedEventArgs args = new TLResizedEventArgs(new Size(0, 0), new Size(Width, Height));
                        UpdateAnchorStatus(args, true);
                        // The parent must be stored before the second call, because that call
                        // reads parent.Width and parent.Height and does the centering against it.
                        this.parent = value;
                        UpdateAnchorStatus(new TLResizedEventArgs(new Size(0, 0), new Size(parent.Width, parent.Height)), false);
                    }
                    else
                        this.parent = value;
                    RegisterParentEvents();
                }
            }
        }

        /// <summary>
        /// Adds the parent's absolute position to the local offset, recursing up the chain. For
        /// example, a parent at absolute (10,5) and a local position of (3,4) give (13,9); with no
        /// parent it is the local position.
        /// </summary>
        public Point AbsolutePosition
        {
            get
            {
                if (Parent == null)
                    return Position;
                Point parentPosition = Parent.AbsolutePosition;
                return new Point(parentPosition.X + this.X, parentPosition.Y + this.Y);
            }
        }

        /// <summary>
        /// The setters go through Move and Resize so that dirty tracking, invalidation and events
        /// fire; a subclass that overrides X or Y should keep that path.
        /// </summary>
        public virtual int X
        {
            get { return x; }
            set { Move(value, Y); }
        }

        public virtual int Y
        {
            get { return y; }
            set { Move(X, value); }
        }

        /// <summary>
        /// Returns a copy of a reused Point field; because Point is a struct, changing the returned
        /// value does not move the object.
        /// </summary>
        public Point Position
        {
            get
            {
                this.posAux.X = this.X;
                this.posAux.Y = this.Y;
                return posAux;
            }
        }

        public int Width
        {
            get { return width; }
            set { Resize(value, this.Height); }
        }

        public int Height
        {
            get { return height; }
            set { Resize(this.Width, value); }
        }

        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }

        /// <summary>
        /// Rebuilt from the four fields on every read; since Rectangle is a struct, callers get a
        /// copy they may offset freely, as the paint methods do.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                bounds.X = this.x;
                bounds.Y = this.y;
                bounds.Width = this.width;
                bounds.Height = this.height;
                return bounds;
            }
        }

        /// <summary>
        /// The order keeps the area correct for both cases. Hiding invalidates before the flag
        /// changes, since Invalidate does nothing while the object is hidden. Showing invalidates
        /// after the flag changes. VisibilityChange is raised only when the value actually changes.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (value != this.visible)
                {
                    if (visible)
                    {
                        Invalidate();
                    }
                    this.visible = value;
                    if (visible)
                    {
                        Invalidate();
                    }
                    Action_VisibilityChanged(new TLEventArgs());
                }
            }
        }

        /// <summary>
        /// While dirty this returns the area saved by StoreDirtyState; once cleaned, the object is
        /// drawn where it is, so the current bounds are returned.
        /// </summary>
        public Rectangle PreviousDrawnPosition
        {
            get
            {
                if (Dirty)
                    return previousPosition;
                return Bounds;
            }
        }

        public bool IsDirty { get { return Dirty; } }

        /// <summary>
        /// A clean object never reports dirty areas. A dirty one reports them when the area touches
        /// either its current bounds or the area it covered before.
        /// </summary>
        public virtual bool HasDirtyAreas(Rectangle area)
        {
            return Dirty && (area.IntersectsWith(Bounds) || area.IntersectsWith(PreviousDrawnPosition));
        }

        /// <summary>
        /// StatusChanged is raised only when the value differs, and it carries both the old and the
        /// new status.
        /// </summary>
        public States Status
        {
            get { return this.status; }
            set
            {
                if (status != value)
                {
                    States oldStatus = status;
                    status = value;
                    if (statusChanged != null)
                        statusChanged(this, new TLStatusChangedArgs(oldStatus, value));
                }
            }
        }

        /// <summary>
        /// Records the old area only on the first change after a clean; later changes before the
        /// next CleanDirtyStatus keep the first saved area. Hidden objects record nothing.
        /// </summary>
        protected void StoreDirtyState()
        {
            if (Visible && !Dirty)
            {
                Dirty = true;
                // The saved area is one pixel larger on each side; bounds (10,20,30,40) are stored
                // as (9,19,32,42), and that area is reported without intersecting it with the
                // current bounds, because it may lie outside them.
                previousPosition.X = Bounds.X - 1;
                previousPosition.Y = Bounds.Y - 1;
                previousPosition.Width = Bounds.Width + 2;
                previousPosition.Height = Bounds.Height + 2;
                Invalidate(previousPosition, false); ;
            }
        }

        /// <summary>
        /// Marks the object dirty, which also reports the old area on the first change, and then
        /// reports the full current bounds; it does nothing while the object is hidden.
        /// </summary>
        public virtual void Invalidate()
        {
            if (Visible)
            {
                StoreDirtyState();
                Invalidate(Bounds, false);
            }
        }

        /// <summary>
        /// Reports nothing if the object is hidden or has no Invalidated subscribers, or if the
        /// rectangle is empty after the optional intersection with the current bounds.
        /// </summary>
        private void Invalidate(Rectangle r, bool Intersect)
        {
            if (Visible && invalidated != null)
            {
                if (Intersect)
                    r.Intersect(Bounds);
                if (!r.IsEmpty)
                    invalidated(this, null, r);
            }
        }

        /// <summary>
        /// Lets callers invalidate a sub-area. The rectangle is clipped to the current bounds, so
        /// the area outside the object is dropped; for example, (0,0,50,50) against bounds
        /// (40,40,20,20) reports (40,40,10,10).
        /// </summary>
        public void Invalidate(Rectangle r)
        {
            Invalidate(r, true);
        }

        /// <summary>
        /// Shifts the rectangle by the offset and intersects it with the clip. For example, rect
        /// (10,10,20,20) with offset (5,0) and clip (0,0,20,100) gives (15,10,5,20); with no
        /// overlap the result is empty.
        /// </summary>
        private Rectangle GetDirtyAreas(Rectangle rect, Point Offset, Rectangle Clip)
        {
            auxRect.X = rect.X + Offset.X;
            auxRect.Y = rect.Y + Offset.Y;
            auxRect.Width = rect.Width;
            auxRect.Height = rect.Height;
            rect = auxRect;
            rect.Intersect(Clip);
            return rect;
        }

        /// <summary>
        /// For a dirty or forced object, adds its current area, using the current offset and clip,
        /// and its previously drawn area, using the previous offset and clip, to the caller's
        /// region. It returns true if either area was non-empty. The region is passed by ref, but
        /// only Union is called on it here.
        /// </summary>
        internal virtual bool AppendDirtyAreas(bool force, Point CurrentOffset, Point PreviousOffset, ref Region DirtyRegion, Rectangle CurrentClip, Rectangle PreviousClip)
        {
            bool Drawn = false;
            if (Dirty || force)
            {
                Rectangle d = GetDirtyAreas(Bounds, CurrentOffset, CurrentClip);
                if (!d.IsEmpty)
                {
                    Drawn = true;
                    DirtyRegion.Union(d);
                }
                // The previous area uses its own offset and clip because the object's container
                // may have moved between frames.
                d = GetDirtyAreas(PreviousDrawnPosition, PreviousOffset, PreviousClip);
                if (!d.IsEmpty)
                {
                    Drawn = true;
                    DirtyRegion.Union(d);
                }
            }
            return Drawn;
        }

        /// <summary>
        /// After this call PreviousDrawnPosition returns the current bounds, and the next Move,
        /// Resize or Invalidate records a new previous area.
        /// </summary>
        internal virtual void CleanDirtyStatus()
        {
            Dirty = false;
        }

        /// <summary>
        /// Raises Disposed and drops all event subscribers. Any subscription this object holds on
        /// its parent's Resized event is left in place.
        /// </summary>
        public void Dispose()
        {
            OnDisposed();
        }
        #endregion
    }
}
