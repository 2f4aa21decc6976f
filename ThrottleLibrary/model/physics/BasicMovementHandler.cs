/*
 * Lets a pointer drag a content object inside a container along any axis where the content is
 * larger than the container, and keeps it within the container's edges. The constructor subscribes
 * to the content's mouse and resize events and to the container's resize and load events. A press
 * records the pointer and content start points, each move turns the pointer's travel into a target
 * position, and EnsureBounds clamps that target through CheckValue before moving. On load and
 * after moves, the scroll offset and percentage are written to named variables when the container
 * supplies a name.
 */
using ThrottleLibrary.model;
using System.Drawing;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.physics
{
    public class BasicMovementHandler : Handler
    {
        protected IContainer Container;

        /// <summary>
        /// When false, EnsureBounds(x, y) moves the content to the exact target without clamping;
        /// resize handling clamps regardless of this setting.
        /// </summary>
        private bool checkBounds = true;
        private RootObject movingObject;
        /// <summary>
        /// These names are built once, on the first UpdateVariables call that sees a non-null Name,
        /// so a Name of menu gives menu.ScrollX.
        /// </summary>
        private string ScrollXVar;
        private string ScrollPercentXVar;
        private string ScrollYVar;
        private string ScrollPercentYVar;

        public Rectangle Bounds
        {
            get { return Container.Bounds; }
        }
        protected bool CheckBounds
        {
            get { return checkBounds; }
            set { checkBounds = value; }
        }
        public RootObject MovingObject
        {
            get { return movingObject; }
        }
        /// <summary>
        /// The scroll offset is the negated content position, so content at X = -120 has scrolled
        /// 120 pixels.
        /// </summary>
        public int ScrollX
        {
            get
            {
                return -MovingObject.X;
            }
        }
        /// <summary>
        /// Gives the share of the horizontal scroll range covered, clamped to 0..100. With content
        /// 500 wide, container 300 and X = -100, it is 100 × 100 / 200 = 50. Content that fits
        /// reports 100, and a positive X gives a negative quotient that clamps to 0.
        /// </summary>
        public int ScrollPercentX
        {
            get
            {
                int result;
                if (Container.Width >= MovingObject.Width)
                    result = 100;
                else
                    result = (int)((100.0f * (-MovingObject.X)) / (MovingObject.Width - Container.Width));
                if (result < 0)
                    result = 0;
                if (result > 100)
                    result = 100;
                return result;
            }
        }
        public int ScrollY
        {
            get
            {
                return -MovingObject.Y;
            }
        }

        /// <summary>
        /// Same calculation as ScrollPercentX, on the vertical axis.
        /// </summary>
        public int ScrollPercentY
        {
            get
            {
                int result;
                if (Container.Height >= MovingObject.Height)
                    result = 100;
                else
                    result = (int)((100.0f * (-MovingObject.Y)) / (MovingObject.Height - Container.Height));
                if (result < 0)
                    result = 0;
                if (result > 100)
                    result = 100;
                return result;
            }
        }

        /// <summary>
        /// Writes the four scroll values as strings, but only to variables that already exist; with
        /// a null Name nothing is written at all.
        /// </summary>
        protected void UpdateVariables()
        {
            if (Name != null)
            {
                if (ScrollXVar == null)
                {
                    this.ScrollXVar = this.Name + ".ScrollX";
                    this.ScrollPercentXVar = this.Name + ".ScrollPercentX";
                    this.ScrollYVar = this.Name + ".ScrollY";
                    this.ScrollPercentYVar = this.Name + ".ScrollPercentY";
                }

                if (ThrottleLibrary.Util.Variables.Exists(ScrollXVar))
                    ThrottleLibrary.Util.Variables.Set(ScrollXVar, this.ScrollX.ToString());
                if (ThrottleLibrary.Util.Variables.Exists(ScrollPercentXVar))
                    ThrottleLibrary.Util.Variables.Set(ScrollPercentXVar, this.ScrollPercentX.ToString());

                if (ThrottleLibrary.Util.Variables.Exists(ScrollYVar))
                    ThrottleLibrary.Util.Variables.Set(ScrollYVar, this.ScrollY.ToString());
                if (ThrottleLibrary.Util.Variables.Exists(ScrollPercentYVar))
                    ThrottleLibrary.Util.Variables.Set(ScrollPercentYVar, this.ScrollPercentY.ToString());
            }
        }

        /// <summary>
        /// An empty macro name is stored as null, which turns off variable publishing; a container
        /// that is not an IMacro leaves Name unchanged.
        /// </summary>
        public BasicMovementHandler(RootObject MovingObject, IContainer BoundedContainer)
        {
            if (BoundedContainer is ThrottleLibrary.model.IMacro)
            {
                Name = (BoundedContainer as ThrottleLibrary.model.IMacro).Name;
                if (Name == null || Name.Length == 0)
                    Name = null;
            }
            
            
            this.movingObject = MovingObject;
            this.Container = BoundedContainer;

            MovingObject.MouseDown += new TLMouseEventHandler(Widget_MouseDown);
            MovingObject.MouseUp += new TLMouseEventHandler(Widget_MouseUp);
            MovingObject.MouseMove += new TLMouseEventHandler(Widget_MouseMove);
            MovingObject.Resized += new TLResizedEventHandler(Both_Resized);

            Container.Resized += new TLResizedEventHandler(Both_Resized);

            Container.Load += new TLEventHandler(Container_Load);
        }

        private void Container_Load(ThrottleLibrary.model.RootObject sender, TLEventArgs args)
        {
            UpdateVariables();
        }

        /// <summary>
        /// Resizing either object re-clamps the current position with checking forced on, so
        /// content that now fits is re-centred even when CheckBounds is false.
        /// </summary>
        private void Both_Resized(RootObject sender, TLResizedEventArgs args)
        {
            EnsureBounds(MovingObject.X, MovingObject.Y, true);
        }

        /// <summary>
        /// Each move places the content at its start position plus the pointer's travel since the
        /// press: pressed at 50, now at 20, start X 0 gives target -30. Axes where the content fits
        /// keep their current coordinate, and nothing moves when it fits on both. The event is
        /// marked handled in every case.
        /// </summary>
        private void Widget_MouseMove(RootObject sender, TLMouseEventArgs args)
        {
            int targetX = MovingObject.X;
            int targetY = MovingObject.Y;

            bool dragged = false; //whether the widget is dragged or not

            if (MovingObject.Width > Container.Width)
            {
                var p = args.Point;
                targetX = p.X - downPoint.X + initLocation.X;
                dragged = true;
            }
            if (MovingObject.Height > Container.Height)
            {
                targetY = args.Point.Y - downPoint.Y + initLocation.Y;
                dragged = true;
            }
            if (dragged)
            {
                EnsureBounds(targetX, targetY);
            }
            args.Handled = true;

            if (Name != null)
                UpdateVariables();
        }

        /// <summary>
        /// Marks the release handled only while the content reports Moving and is larger than the
        /// container on at least one axis.
        /// </summary>
        private void Widget_MouseUp(RootObject sender, TLMouseEventArgs args)
        {
            if (MovingObject.Moving)
            {
                if (MovingObject.Width > Container.Width || MovingObject.Height > Container.Height)
                    args.Handled = true;
            }
        }
        private System.Drawing.Point downPoint;
        private System.Drawing.Point initLocation;
        /// <summary>
        /// Saves the pointer and content positions that MouseMove measures the drag from; the press
        /// is marked handled only when the content is draggable on some axis.
        /// </summary>
        private void Widget_MouseDown(RootObject sender, TLMouseEventArgs args)
        {
            downPoint = new System.Drawing.Point(args.Point.X, args.Point.Y);
            initLocation = new System.Drawing.Point(MovingObject.X, MovingObject.Y);
            if (MovingObject.Width > Container.Width || MovingObject.Height > Container.Height)
                args.Handled = true;
        }

        /// <summary>
        /// The CheckBounds setting decides between clamped and raw movement.
        /// </summary>
        protected bool EnsureBounds(int targetX, int targetY)
        {
            return EnsureBounds(targetX, targetY, CheckBounds);
        }

        /// <summary>
        /// Returns true only when CheckValue adjusted both axes; the unchecked path always returns
        /// false. The content is moved in either case, even when the target equals its position.
        /// </summary>
        private bool EnsureBounds(int targetX, int targetY, bool CheckBounds)
        {
            if (CheckBounds)
            {
                bool changed = false;
                bool changed2 = false;
                MovingObject.Move(CheckValue(targetX, MovingObject.Width, Container.Width, ref changed), CheckValue(targetY, MovingObject.Height, Container.Height, ref changed2));
                if (changed2)
                    return changed;
                else
                    return false;    
            }
            else
            {
                MovingObject.Move(targetX, targetY);
                return false;
            }
        }

        /// <summary>
        /// Clamps one coordinate and sets changed when it adjusts it; changed is never reset here,
        /// so callers pass it in as false.
        /// </summary>
        protected int CheckValue(int Target, int MyMax, int ParentMax, ref bool changed)
        {
            int result = Target;
            // A container with no size pins the coordinate at 0 without flagging a change.
            if (ParentMax <= 0) //my window is closed
            {
                result = 0;
            }
            else if (MyMax <= ParentMax) //Going Inside the window
            {
                // Content that fits is centred: 200 inside 300 gives 50.
                result = (ParentMax - MyMax) / 2;
                changed = true;
            }
            else if (Target > 0)
            {
                // Content may not leave a gap at the leading edge, so a positive target snaps to
                // 0.
                changed = true;
                result = 0;
            }
            else if (MyMax + Target < ParentMax)
            {
                // A gap at the trailing edge aligns the far edges: with content 500, container 300
                // and target -250, 500 - 250 = 250 < 300, so the result is -200.
                changed = true;
                if(Target !=0)
                    result = ParentMax - MyMax;
            }
            return result;
        }



        /// <summary>
        /// Removing freshly created delegates detaches the earlier ones, because delegates compare
        /// equal by target and method.
        /// </summary>
        public override void Dispose()
        {
            MovingObject.MouseDown -= new TLMouseEventHandler(Widget_MouseDown);
            MovingObject.MouseUp -= new TLMouseEventHandler(Widget_MouseUp);
            MovingObject.MouseMove -= new TLMouseEventHandler(Widget_MouseMove);
            MovingObject.Resized -= new TLResizedEventHandler(Both_Resized);

            Container.Resized -= new TLResizedEventHandler(Both_Resized);
        }
    }
}
