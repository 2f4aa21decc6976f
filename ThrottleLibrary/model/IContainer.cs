/*
 * Implements an abstract container node that keeps an ordered list of child RootObjects and passes
 * loading, painting, visibility, invalidation, dirty-area tracking and mouse events down to them,
 * moving coordinates by its own X and Y. Children are attached through Insert or Add, which set
 * Parent, hook the child's Invalidated event and raise ItemAdded; Remove undoes this and resets
 * the layout. When HasCache is true, painting goes through an offscreen bitmap: the Cache getter
 * rebuilds it or trims it using the children's dirty areas, EnsureCache repaints only the parts
 * not yet cached through pPaint, and the bitmap is then drawn with Transparency. Otherwise pPaint
 * draws the children directly, temporarily adjusting the graphics' transparency and rotation.
 * Changes to Rotation or Transparency free the bitmap so the next paint rebuilds it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using ThrottleLibrary.Util;
using ThrottleLibrary.Util.Images;
using ThrottleLibrary.model.layout;
using ThrottleLibrary.model.physics;
using ThrottleLibrary.model.inst;
#endregion
namespace ThrottleLibrary.model
{
	public abstract class IContainer : RootObject
	{
		#region Event Modell
		/// <summary>
		/// Both events use TLItemAddedArgs; for ItemRemoved, Item is the child that was taken out.
		/// </summary>
		public event TLIteamAddedHandler ItemAdded;
		public event TLIteamAddedHandler ItemRemoved ;
		
		public class TLItemAddedArgs : TLEventArgs{
			private RootObject item;
			public TLItemAddedArgs(RootObject Item){				
				item = Item;
			}			
			public RootObject Item{ get{return item;}}
		}
		public delegate void TLIteamAddedHandler(RootObject sender, TLItemAddedArgs args);
		
		#endregion Event Modell
		#region cache
		private List<Rectangle> RemovedBounds = new List<Rectangle>();
        /// <summary>
        /// Offscreen bitmap of the painted children in container-local coordinates, from (0,0) to
        /// (Width,Height).
        /// </summary>
        private BM_Buffer cache;
        private bool cacheLoading;
        /// <summary>
        /// When set, EnsureCache returns at once; FreeCache clears it, and so does the Cache getter
        /// when a child is dirty and the container is not rotated.
        /// </summary>
        private bool AvailableCacheIsInfinite;
        /// <summary>
        /// Part of the bitmap, in local coordinates, that holds up-to-date pixels; dirty child
        /// areas are excluded from it so they get repainted.
        /// </summary>
        private Region availableCache;
        private float rotation;

		/// <summary>
		/// A missing bitmap, or an unrotated one whose size differs from Width and Height, is
		/// replaced by a new one. If any child is dirty, a rotated container drops the whole
		/// bitmap, while an unrotated one only removes the dirty areas from AvailableCache. The
		/// children's dirty flags are cleared in both cases so the same change is not handled
		/// twice.
		/// </summary>
		private BM_Buffer Cache {
            get  { 
                if (cacheLoading) return null;
                if ((cache == null) || ((rotation == 0)&&(cache.Width != Width || cache.Height != Height))) {
                	FreeCache();
                    cache = new BM_Buffer(Width, Height, true);
                } else if (ChildHasDirtyAreas(Bounds)) {
                    if (Rotation != 0) {
                        FreeCache();
                        cache = new BM_Buffer(Width, Height, true);
                        foreach (RootObject obj in items) obj.CleanDirtyStatus();
                    } else {
                        Region dirtyAreas = new Region();
                        dirtyAreas.MakeEmpty();
                        // Children report their dirty rectangles in local coordinates; the
                        // available region is reduced only when something was actually added.
                        if (AppendItemsDirtyAreas(dirtyAreas, false)) {
                            CleanDirtyStatus();
                            AvailableCache.Exclude(dirtyAreas);
                            AvailableCacheIsInfinite = false;
                        }
                        dirtyAreas.Dispose();
        
                        foreach (RootObject obj in items) obj.CleanDirtyStatus();
                    }
                }
                cacheLoading = false;
                return cache;
            } 
        }

        private Region AvailableCache {
            get {
                if (availableCache == null) availableCache = new Region();
                return availableCache;
            }
        }

        public float Rotation {
            get { return rotation; }
        	// Any new angle throws away the whole bitmap, since the rotated bitmap is only rebuilt
        	// by a full repaint, and a nonzero angle also turns Clip on.
        	set  { if (rotation != value) { rotation = value; FreeCache(); Invalidate(); if (value != 0) Clip = true;} }
        }

        /// <summary>
        /// Locks the bitmap before disposing it; IContainer_Paint holds the same lock while drawing
        /// from it. The available region is emptied so the next EnsureCache paints everything
        /// again.
        /// </summary>
        private void FreeCache() {
            if (cache != null) {
                lock (cache) {
                    cache.Dispose();
                    cache = null;
                }
            }
            AvailableCache.MakeEmpty();
            AvailableCacheIsInfinite = false;
        }
        
        /// <summary>
        /// If the uncached part of the container is not contained in the bitmap's own clip, the
        /// cache is declared fully available and nothing is painted. If the uncached part outside
        /// the external clip needs nothing, the method also returns. Otherwise the needed, still
        /// uncached region is cleared and painted with pPaint at offset (-X,-Y), so children land
        /// in local coordinates, and that region is marked as available.
        /// </summary>
        private void EnsureCache(TLPaintEventArgs tlpea) {
        	
            Region cachedRegion, externalClip;
            Rectangle neededRegion, selfBounds;
            TLGraphics clipg;

            // Reading Cache first lets the getter rebuild the bitmap or drop dirty areas before
            // AvailableCacheIsInfinite is tested.
            BM_Buffer current = Cache;
            if (AvailableCacheIsInfinite) return;

            selfBounds = new Rectangle(0, 0, Width, Height);
            cachedRegion = new Region(selfBounds); //We want to preserve existing data, so start with all non-painted...
            cachedRegion.Exclude(AvailableCache); //... and exclude what we already have in cache.

            if (!Cache.g.ClipContains(cachedRegion)) {
            	//Something to do: Not all the bits we want are in cache
                AvailableCache.MakeInfinite(); //By hand: we just need to know that there aren't unchanged parts
                AvailableCacheIsInfinite = true; //So we can skip cache queries until next invalidate
                cachedRegion.Dispose();
                return;
            }

            externalClip = tlpea.G.Clip; //Externally clipped bits...
            // The paint clip is in the caller's coordinates; subtracting OffSet and Position
            // brings it into local space, and it is moved back afterwards so externalClip is left
            // as it came.
            externalClip.Translate(-tlpea.OffSet.X-X, -tlpea.OffSet.Y-Y);
            cachedRegion.Intersect(externalClip); //...... do not need to be recalculated
            externalClip.Translate(tlpea.OffSet.X+X, tlpea.OffSet.Y+Y);

            if (!Cache.g.ClipContains(cachedRegion)) { cachedRegion.Dispose(); return; }
            cachedRegion.MakeEmpty();

            // Example on a 1920x1080 screen: an 800x600 container is painted whole at once and
            // flagged infinite. A 3000x600 one paints only the visible clip grown by 100 pixels on
            // each side, so a local clip of (500,0,200,100) becomes (400,-100,400,300) and is then
            // cut to (400,0,400,200). Rotated containers always take the whole-bounds branch.
            if ((Rotation!=0)||((Width < Screen.PrimaryScreen.Bounds.Width) && (Height < Screen.PrimaryScreen.Bounds.Height))) {
                //If (Width,Height) <= Screen Size, we just do it once and add all bits that weren't in cache
                neededRegion = selfBounds;
                AvailableCacheIsInfinite = true;
            } else {
                //If (Width,Height) > Screen Size, there's no sense doing it a lot of times: do it bit to bit and cache those
                neededRegion = tlpea.G.ClipBounds; // We only need what we really see...
                neededRegion.Offset(-tlpea.OffSet.X-X-100, -tlpea.OffSet.Y-Y-100); //... or a little bit more to avoid unnecesary paints.
                neededRegion.Width += 200; neededRegion.Height += 200; //... or a little bit more to avoid unnecesary paints.
                neededRegion.Intersect(selfBounds);
            }

            cachedRegion.Union(neededRegion); //Once I know it's not in cache, I need it!
            cachedRegion.Exclude(AvailableCache); //Well, maybe is there a little bit. Needed minus available

            //By using a TLGraphics, we ve setted Clip and SmoothingMode of the buffer (it's O(1), by the way)
            clipg = new TLGraphics(System.Drawing.Graphics.FromHdc(Cache.hDC));
            // The graphics records areas that need post-processing, which cache.Normalize then
            // applies to the bitmap.
            clipg.RegisterNormalizations = true;
            clipg.Clip = cachedRegion;
            clipg.Clear(System.Drawing.Color.Black); //black so Transparent alpha=0
            pPaint(new TLPaintEventArgs(clipg, new Point(-X,-Y)));
            cache.Normalize(clipg.PendingNormalizations); //Sometimes the graphic function needs normalization
            AvailableCache.Union(cachedRegion); //Now that's available

            cachedRegion.Dispose();
            clipg.Dispose();
            // The bitmap is rotated only after a full repaint, which the rotated case always gets
            // because it takes the whole-bounds branch.
            if (Rotation != 0) {
                cache.Rotate(Rotation, new Point(Width/2, Height/2));
            }
        }

        /// <summary>
        /// Caching is also turned on by partial alpha, which Cache.Paint then applies to the whole
        /// bitmap, and by a nonzero rotation. It is off under direct draw or while cacheLoading is
        /// set, and setting false frees an existing bitmap.
        /// </summary>
        private bool hasCache; public bool HasCache{ //If true, only draws one time the component, and draws a cache of itself.
        	get {
        		return (!GlobalSettings.UseDirectDraw) && (hasCache || ((transparency<255)&&(transparency>0)) || (rotation!=0)) && (!cacheLoading); //always true for alpha settings
        	} set {
        		hasCache = value;
        		if ((!value) && (cache != null)) FreeCache();
        	}
        }
		#endregion
		#region Innerinvalidate
		//Using this, a component (this) can notify LIMITED-invalidations (you can disable this feature with field innerInvalidate) to its childs
        private bool innerInvalidate; internal bool InnerInvalidate{ 
			get { return innerInvalidate; } 
			set { innerInvalidate = value; }
        }
        
		/// <summary>
		/// With InnerInvalidate on, the container records its dirty state and invalidates each
		/// child on its own instead of its whole bounds; a hidden container does nothing.
		/// </summary>
		public override void Invalidate(){
			if (Visible){
				if (InnerInvalidate) {
					StoreDirtyState();
					foreach (RootObject obj in Items) obj.Invalidate();
				} else base.Invalidate();
			}
		}
		#endregion Innerinvalidate
        
		#region atributes
        private bool MouseInside;
        /// <summary>
        /// Reused for every call to children, holding the container-relative offset or point, so
        /// painting and mouse handling allocate no new args.
        /// </summary>
        private TLPaintEventArgs tlpeaAux = new TLPaintEventArgs();
        private TLMouseEventArgs sendEA = new TLMouseEventArgs(new Point(), MouseButtons.Left);
        /// <summary>
        /// Rotation centres of the incoming graphics, saved by pPaint and restored after the
        /// children paint.
        /// </summary>
        private Point prevCenter = Point.Empty;
        private Point prevCenterOrig = Point.Empty;
		#endregion atributes
		#region constructors
		public IContainer()
		{
			Load += new TLEventHandler(IContainer_Load);
		}
		#endregion  construcors
		protected void Action_ItemAdded(RootObject item, TLItemAddedArgs args){
			if(ItemAdded!=null) ItemAdded(this, args);
		}
		protected void Action_ItemRemoved(RootObject item, TLItemAddedArgs args){
			if(ItemRemoved!=null) ItemRemoved(this, args);
		}
		#region events
		/// <summary>
		/// Paint-related handlers are attached only on load. Children already in the list are
		/// loaded here; InsertItem loads children added after this.
		/// </summary>
		private void IContainer_Load(RootObject sender, TLEventArgs args)
		{
			Paint+=new TLPaintEventHandler(IContainer_Paint);
			VisibilityChange+=new TLEventHandler(IContainer_VisibilityChange);
			BeforePaint+=new TLPaintEventHandler(IContainer_BeforePaint);
			for (int i = 0; i < items.Count; i++)
				items[i].DoLoad();
		}
		
		/// <summary>
		/// Children add their opaque areas only when the container itself is transparent, shifted
		/// by the container's position.
		/// </summary>
		public override void AppendOpaqueAreas(Region region, Point offset)
		{
			base.AppendOpaqueAreas(region, offset);
			if (IsTransparent){
				Point o = new Point(offset.X + X, offset.Y + Y);
				foreach (RootObject obj in Items)
					obj.AppendOpaqueAreas(region, o);
			}
		}

		#region Paint
		/// <summary>
		/// Children get the parent offset plus this container's Position; for example, offset
		/// (10,20) and Position (5,5) give (15,25).
		/// </summary>
		private void IContainer_BeforePaint(RootObject sender, TLPaintEventArgs ea)
		{
			Point offset = Position;
			Point o = ea.OffSet;
			offset.Offset(o.X, ea.OffSet.Y);
			tlpeaAux.G = ea.G;
			tlpeaAux.OffSet = offset;
			foreach(RootObject item in items) item.Action_BeforePaint(tlpeaAux);
		}
		/// <summary>
		/// Draws only when visible and the clip touches the bounds moved by the offset. With
		/// caching it refreshes the bitmap and blits it with Transparency under the bitmap lock;
		/// otherwise it paints the children directly.
		/// </summary>
		private void IContainer_Paint(RootObject sender, TLPaintEventArgs ea)
		{
			Rectangle r = Bounds; Point o = ea.OffSet; r.Offset(o.X, ea.OffSet.Y);
			if ((Visible)&&(ea.G.ClipContains(r))){
                if (HasCache){//If alpha>0, use cache
					lock(Cache){
						EnsureCache(ea);
						Cache.Paint(ea.G.GetHdc(), ea.OffSet.X+X, ea.OffSet.Y+Y, Transparency);
						ea.G.ReleaseHdc();
					} //lock(cache)
				}else{  //So container is transparent
                    pPaint(ea);
				}
				ea.Handled = true;
			}
		}

		/// <summary>
		/// A Transparency of 0 draws nothing. On graphics that implement ITLGraphicsExt, the
		/// current transparency is scaled by this container's own: 200 from outside and 128 here
		/// give 100. A nonzero rotation is added to the angle, and the centre moves to this
		/// container's centre turned by the previous angle. All of these are restored after the
		/// children paint, so siblings are not affected.
		/// </summary>
		private bool pPaint(TLPaintEventArgs ea)
		{
			if (Transparency == 0) return true;
			Point offset = Position;
			byte prevTransparency = 255;
			float prevRotation = 0;
			ITLGraphicsExt gext;
			Point center;
			Point o = ea.OffSet;
			offset.Offset(o.X, ea.OffSet.Y);
			gext = null;
			if (ea.G is ITLGraphicsExt) {
				gext = ea.G as ITLGraphicsExt;
				prevTransparency = gext.Transparency;
				prevRotation = gext.Rotation;
				prevCenter = gext.RotationCenter;
				prevCenterOrig = gext.RotationCenterOrig;
				if (Transparency < 255) gext.Transparency = (byte)(prevTransparency * Transparency / 255f);
				if (Rotation != 0) {
					center = new Point(offset.X + Width / 2, offset.Y + Height / 2);
					gext.Rotation += Rotation;
					gext.RotationCenter = new Point(
						(int)(center.X * Math.Cos(prevRotation) - center.Y * Math.Sin(prevRotation)),
						(int)(center.X * Math.Sin(prevRotation) + center.Y * Math.Cos(prevRotation)));
					gext.RotationCenterOrig = center;
				}
			}
			tlpeaAux.G = ea.G;
			tlpeaAux.OffSet = offset;
			foreach (RootObject item in items) item.Action_Paint(tlpeaAux);
			if (gext != null) {
				if (Transparency < 255) gext.Transparency = prevTransparency;
				if (Rotation != 0) {
					gext.Rotation = prevRotation;
					gext.RotationCenter = prevCenter;
					gext.RotationCenterOrig = prevCenterOrig;
				}
			}
			return true;
		}
		#endregion
		/// <summary>
		/// If obj already belongs to this container it is only moved: it is taken out and
		/// reinserted without reloading, rehooking or raising ItemAdded. A position outside
		/// 0..Count-1 appends it, and new children are loaded at once if the container is already
		/// loaded.
		/// </summary>
		public void InsertItem(int p, RootObject obj){
			
			bool childEvent = (obj.Parent == this);
			if(childEvent) Items.Remove(obj);
			else obj.Parent = this;
			
			if ((p >= 0)&&(p < Items.Count)) Items.Insert(p, obj);
			else Items.Add(obj);
			
			if(!childEvent){
				if (Loaded) obj.DoLoad();
				obj.Invalidated += new TLInvalidatedEventHandler(obj_Invalidated);
				Action_ItemAdded(this, new TLItemAddedArgs(obj));
			}
		}
		

		/// <summary>
		/// Child rectangles are in this container's local coordinates; adding X and Y turns them
		/// into the parent's coordinates before passing them on.
		/// </summary>
		private void obj_Invalidated(RootObject sender, TLEventArgs args, Rectangle rect)
		{
			rect.Offset(X, Y);
			Invalidate(rect);
		}
		//Let me do it internally
		public virtual void Add            (RootObject obj){ Insert(-1,      obj); }
		public void Add            (List<RootObject> obj){ Insert(-1,      obj); }
		//Let me do it once
		public virtual void Remove         (RootObject obj){ 
            obj.Parent = null; 
            Invalidate(); 
            items.Remove(obj); 
            if (ItemRemoved != null) Action_ItemRemoved(this, new TLItemAddedArgs(obj));
            if (LayoutHandler != null) LayoutHandler.ResetLayout();
            Invalidate(); 
        }
		public void Insert         (int p, RootObject obj){ InsertItem(p, obj);        if (LayoutHandler != null) LayoutHandler.ResetLayout(); Invalidate(); }
		public void Insert         (int p, List<RootObject> obj){
			// A negative p is lowered by the list length and then rises by one per item. With p =
			// -1 and three items the positions are -4, -3 and -2, all out of range, so the items
			// are appended in order.
			if (p<0) p-=obj.Count;
			foreach (RootObject ro in obj) InsertItem(p++, ro);
            if (LayoutHandler != null) LayoutHandler.ResetLayout();
			Invalidate(); 
		}
		public int IndexOf(RootObject item){
			return Items.IndexOf(item);
		}
		#endregion
		#region events
		private void IContainer_VisibilityChange(RootObject sender, TLEventArgs args){
			foreach(RootObject item in items) item.Action_VisibilityChanged(args);
		}
		
		/// <summary>
		/// Disposes every child and the bitmap, empties the list and drops all event subscribers.
		/// </summary>
		protected override void OnDisposed()
		{
			base.OnDisposed();
			foreach(RootObject item in items) item.Dispose();
			if (cache != null) { cache.Dispose(); cache = null; }
			items.Clear();
			ItemAdded = null;
			ItemRemoved = null;
		}
		private void IContainer_KeyUp(RootObject sender, TLKeyEventArgs args)
		{
			foreach(RootObject item in items) item.Action_KeyUp(args);
		}
		
		private void IContainer_KeyDown(RootObject sender, TLKeyEventArgs args)
		{
			foreach(RootObject item in items) item.Action_KeyDown(args);
		}
		/// <summary>
		/// Only a container that accepted the preceding MouseDown passes the release on, topmost
		/// child first, with the point made local. Handled cannot be cleared through its setter, so
		/// clearHandled resets it before the incoming state is copied in; the handlers recorded by
		/// children are moved into e.
		/// </summary>
		public override bool Action_MouseUp(TLMouseEventArgs e)
		{
			if (MouseIsInside) {
				MouseInside = false;
				sendEA.X = e.Point.X - X;
				sendEA.Y = e.Point.Y - Y;
                sendEA.clearHandled();
                sendEA.Handled = e.Handled;
				for (int i = items.Count - 1; i >= 0; i--) items[i].Action_MouseUp(sendEA);
                e.Handlers.AddRange(sendEA.Handlers); sendEA.Handlers.Clear();
                e.Handled = sendEA.Handled;
				return base.Action_MouseUp(e);
			} else return false;
		}
		/// <summary>
		/// Moves reach the children only while a press that started inside is active; the base
		/// result is always OR-ed in.
		/// </summary>
		public override bool Action_MouseMove(TLMouseEventArgs e)
		{
			if(MouseIsInside){
				sendEA.X = e.Point.X - X;
				sendEA.Y = e.Point.Y - Y;
                sendEA.clearHandled();
				for (int i = items.Count-1; i >= 0; i--) items[i].Action_MouseMove(sendEA);
				e.Handled |= sendEA.Handled;
			}
			e.Handled |= base.Action_MouseMove(e);
			return e.Handled;
		}
		private void IContainer_MouseHold(RootObject sender, TLMouseEventArgs e)
		{
			sendEA.X = e.Point.X - X;
			sendEA.Y = e.Point.Y - Y;
            sendEA.clearHandled();
			foreach(RootObject item in items){
                sendEA.Handled = e.Handled;
				item.Action_MouseHold(sendEA);
                e.Handled = sendEA.Handled;
			}
		}
		internal bool MouseIsInside{get{return MouseInside;} }
		/// <summary>
		/// The hit test result is stored in MouseInside for the later MouseUp and MouseMove.
		/// Children are tried topmost first, and the first one that handles the event stops the
		/// loop; the base handler always runs.
		/// </summary>
		public override bool Action_MouseDown(TLMouseEventArgs e)
		{
            MouseInside = false;
			if (Visible && Contains(e.Point) && (!this.ClickTransparent) && (!e.Handled)) {
				MouseInside = true;
				sendEA.X = e.Point.X - X;
				sendEA.Y = e.Point.Y - Y;
                sendEA.clearHandled();
				for (int i = items.Count - 1; i >= 0; i--){
					items[i].Action_MouseDown(sendEA);
                    if (sendEA.Handled){
                        e.Handled |= sendEA.Handled;
                        break;
                    }
				}
			}
			base.Action_MouseDown(e);
			return e.Handled;
		}
		#endregion
		#region get accessors atributs
		public List<RootObject> Items
		{
			get { return items; }
		}

        
        private List<RootObject> items = new List<RootObject>();

		#endregion
		public override bool FreeResources()
		{
            if (cache != null) FreeCache();
			foreach(RootObject obj in Items) obj.FreeResources();
			return base.FreeResources();
		}
		public override bool LoadResources()
		{
			for (int i = 0; i < items.Count; i++) {
				RootObject ro = items[i];
				// Hidden children are skipped.
				if (ro.visible) ro.LoadResources();
			}
			return base.LoadResources();
		}
		private bool RectListInstersects(List<Rectangle> rects, Rectangle myRect){
			foreach(Rectangle rect in rects) if (rect.IntersectsWith(myRect)) return true;
			return false;
		}

        /// <summary>
        /// Bounds moved by -X,-Y is (0,0,Width,Height), the local clip given to each child; force
        /// false makes each child report only its own changes.
        /// </summary>
        private bool AppendItemsDirtyAreas(Region DirtyRegion, bool force) {
            bool changed = false;
            Rectangle bounds = Bounds;
            bounds.Offset(-X, -Y);
            Point o = new Point(0, 0);
            foreach (RootObject obj in items) {
                changed |= obj.AppendDirtyAreas(force, o, o, ref DirtyRegion, bounds, bounds);
            }

            return changed;
        }
        private byte transparency = 255; //Do not set this property directly, please access transparency
        /// <summary>
        /// A value of 0 hides the container and any other value shows it. Reaching 0 or 255 frees
        /// the bitmap, which HasCache then no longer needs for alpha. Invalidating before and after
        /// repaints both the old and the new look.
        /// </summary>
        public byte Transparency {
            get { return transparency; }
            set {
                if (transparency != value) {
                    Invalidate();
                    if (value<=0) Visible = false;
                    else Visible = true;
                    if ((value >= 255) || (value <= 0)) FreeCache();
                    transparency = value;
                    Invalidate();
                }
            }
        }

        public override bool HasDirtyAreas(Rectangle area) {
            return base.HasDirtyAreas(area) || (Visible && ChildHasDirtyAreas(area));
        }
        
        /// <summary>
        /// Area is intersected with Bounds and moved into local coordinates, and the search stops
        /// at the first dirty child. An area outside the container returns false without asking any
        /// child.
        /// </summary>
        private bool ChildHasDirtyAreas(Rectangle area) {
            bool childIsDirty = false;
            Rectangle bds = Bounds; //Children adjust Bounds themselves with their respective positions, so we must adjust
            bds.Intersect(area);
            if (!bds.IsEmpty) {
                bds.Offset(-X, -Y);
                foreach (RootObject item in items) {
                    childIsDirty = item.HasDirtyAreas(bds);
                    if (childIsDirty) break;
                }
            }
            return childIsDirty;
        }

        /// <summary>
        /// Counts every descendant: direct children plus, recursively, those of nested containers.
        /// Two children, one of them a container holding three, give 5.
        /// </summary>
        internal int Count
        {
            get
            {
                int count = Items.Count;
                foreach (RootObject item in Items)
                {
                    if (item is IContainer) {
                        IContainer cntr = item as IContainer;
                        count += cntr.Count;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// A dirty or forced container adds its whole area through the base call, and a forced call
        /// reports a change even if the base found none. Otherwise it recurses into the children
        /// when visible, narrowing the clip to its own bounds when Clip is set and skipping them
        /// all if that clip is empty.
        /// </summary>
        internal override bool AppendDirtyAreas(bool force, Point CurrentOffset, Point PreviousOffset, ref Region DirtyRegion, Rectangle CurrentClip, Rectangle PreviousClip) {
            bool changed = false;
            if (IsDirty || force) {
                changed = base.AppendDirtyAreas(true, CurrentOffset, PreviousOffset, ref DirtyRegion, CurrentClip, PreviousClip) ? true : force;
            } else {
                if (Visible && items.Count > 0) {
                    Rectangle newCurrentClip;
                    //Caution, i dont need to offset because should be done at last moment in recursive method
                    if (Clip) {
                        newCurrentClip = Bounds;
                        newCurrentClip.Offset(CurrentOffset.X, CurrentOffset.Y);
                        newCurrentClip.Intersect(CurrentClip);
                    } else newCurrentClip = CurrentClip;

                    if (!newCurrentClip.IsEmpty) {
                        CurrentOffset.Offset(X, Y);
                        foreach (RootObject item in items) {
                            changed = item.AppendDirtyAreas(false, CurrentOffset, CurrentOffset, ref DirtyRegion, newCurrentClip, newCurrentClip) ? true : changed;
                        }
                        CurrentOffset.Offset(-X, -Y);
                    }
                }
            }

            return changed;
        }

        internal override void CleanDirtyStatus() {
            base.CleanDirtyStatus();
            // Cached containers leave their children dirty, because the Cache getter reads those
            // dirty areas to decide what to repaint.
            if (!HasCache) {
                foreach (RootObject item in items) item.CleanDirtyStatus();
            }
        }
        #region Dock and Layout and Physics

        private Handler physicsHandler;
        /// <summary>
        /// Assigning a new handler disposes the previous one, as the LayoutHandler setter does too.
        /// </summary>
        public Handler PhysicsHandler { get { return physicsHandler; } set { if (physicsHandler != null) physicsHandler.Dispose(); physicsHandler = value; } }
        
        private Layout layoutHandler;
        public Layout LayoutHandler { get { return layoutHandler; } set { if (layoutHandler != null) layoutHandler.Dispose(); layoutHandler = value; } }


        #endregion Physics

    }
}
