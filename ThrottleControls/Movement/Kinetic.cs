using System;
using ThrottleControls.Controls;

namespace ThrottleControls.Movement
{
    /// <summary>
    /// Drag-to-scroll helper: the moved control follows the finger inside Container and, on
    /// release, coasts with constant deceleration until it stops.
    /// </summary>
    internal class Kinetic:IDisposable
    {
        System.Drawing.Rectangle container;
        public System.Drawing.Rectangle Container
        {
            get
            {
                return container;
            }
            set
            {
                container = value;
                Both_Resized(this, new EventArgs());
            }
        }

        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        TLControl movingObject;
        System.Drawing.Point downPoint;
        System.Drawing.Point initLocation;

        bool checkBounds = true;
        protected bool CheckBounds
        {
            get
            {
                return checkBounds;
            }
            set
            {
                checkBounds = value;
            }
        }
        public TLControl MovingObject
        {
            get
            {
                return movingObject;
            }
        }
        public int ScrollX
        {
            get
            {
                return -MovingObject.X;
            }
        }
        public int ScrollPercentX
        {
            get
            {
                // Returns 100 when no scrolling is possible; otherwise for object 300 wide,
                // container 100, X = -100 it gives 100*100/200 = 50.
                return Container.Width >= MovingObject.Width ? 100
                    : (int)(100 * (float)-MovingObject.X / (MovingObject.Width - Container.Width));
            }
        }

        public int ScrollY
        {
            get
            {
                return -MovingObject.Y;
            }
        }
        public int ScrollPercentY
        {
            get
            {
                return Container.Height >= MovingObject.Height ? 100
                    : (int)( 100* (float)-MovingObject.Y / (MovingObject.Height-Container.Height));
            }
        }

        public Kinetic(TLControl MovingObject, System.Drawing.Rectangle BoundedContainer)
        {
            movingObject = MovingObject;
            container = BoundedContainer;

            MovingObject.MouseDownEvent += new System.Windows.Forms.MouseEventHandler(Widget_MouseDown);
            MovingObject.MouseUpEvent += new System.Windows.Forms.MouseEventHandler(Widget_MouseUp);
            MovingObject.MouseMoveEvent += new System.Windows.Forms.MouseEventHandler(Widget_MouseMove);
            MovingObject.Resized += new EventHandler(Both_Resized);

            // Two handler sets on the same events: the first moves the object, the second tracks
            // speed for the flick.
            MovingObject.MouseDownEvent += new System.Windows.Forms.MouseEventHandler(MovingObject_MouseDown);
            MovingObject.MouseUpEvent += new System.Windows.Forms.MouseEventHandler(MovingObject_MouseUp);
            MovingObject.MouseMoveEvent += new System.Windows.Forms.MouseEventHandler(MovingObject_MouseMove);

            timer.Tick += new EventHandler(timer_Tick);
        }

        void Both_Resized(object sender, EventArgs args)
        {
            EnsureBounds(MovingObject.X, MovingObject.Y, true);
        }

        void Widget_MouseMove(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            // Touches beginning in the rightmost 18% act as a scrollbar: finger Y maps
            // proportionally to the scroll offset instead of dragging.
            if (downPoint.X > 0.82f * MovingObject.Width) //Scroll the vertical scrollbar
            {
                int targetY = -(args.Y * (MovingObject.Height - Container.Height)) / Container.Height;
                if (MovingObject.Height > Container.Height)
                {
                    EnsureBounds(MovingObject.X, targetY);
                }
                return;
            }
            //The X and Y of the movingObject
            int X = MovingObject.X;
            int Y = MovingObject.Y;
            //Indicates if we need to move anything (prevents moving the image if we don't have
            //to move either the X or Y
            bool NeedsMove = false;
            //Moving on the X axis if we must
            if (MovingObject.Width > Container.Width)
            {
                // Drag moves 1.5 times the finger distance from where it went down.
                X = (3 * (args.X - downPoint.X) / 2) + initLocation.X;
                NeedsMove = true;
            }
            //Move on the Y axis if we must
            if (MovingObject.Height > Container.Height)
            {
                Y = (3 * (args.Y - downPoint.Y) / 2) + initLocation.Y;
                NeedsMove = true;
            }
            //Move if it's needed to
            if (NeedsMove)
            {
                EnsureBounds(X, Y);
            }
        }

        void Widget_MouseUp(object sender, System.Windows.Forms.MouseEventArgs args)
        {
        }

        void Widget_MouseDown(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            downPoint = new System.Drawing.Point(args.X, args.Y);
            initLocation = MovingObject.Position;
        }

        /// <summary>
        /// Eliminates the movement of the widget if it's going
        /// outside its bounds
        /// </summary>
        /// <param name="targetX">X position where the widget should go to</param>
        /// <param name="targetY">Y position where the widget should go to</param>
        /// <returns>True if nothing changed, false if ensured, default value if
        ///     it's based off checkBounds</returns>
        protected bool EnsureBounds(int targetX, int targetY)
        {
            return EnsureBounds(targetX, targetY, CheckBounds);
        }
        /// <summary>
        /// Eliminates the movement of the widget if it's going
        /// outside its bounds
        /// </summary>
        /// <param name="targetX">X position where the widget should go to</param>
        /// <param name="targetY">Y position where the widget should go to</param>
        /// <param name="CheckBounds">Indicates if the function should
        ///     do anything or just return</param>
        /// <returns>True if nothing changed, false if ensured, or the value
        /// of CheckBounds if it has not been checked</returns>
        bool EnsureBounds(int targetX, int targetY, bool CheckBounds)
        {
            if (CheckBounds)
            {
                bool changed = false, checkedv = false;
                MovingObject.Move(
                    CheckValue(targetX, MovingObject.Width, Container.Width, ref changed),
                    CheckValue(targetY, MovingObject.Height, Container.Height, ref checkedv));
                // Returns the X clamp flag only when Y was also flagged; otherwise false.
                return checkedv ? changed : false;
            }
            else
            {
                MovingObject.Move(targetX, targetY);
                return false;
            }
        }
        /// <summary>
        /// Checks whether we are in the proper position according
        /// to the max coordinates we have available (parent)
        /// </summary>
        /// <param name="Target">The intended target value to be validated
        /// </param>
        /// <param name="MyMax">My own max value</param>
        /// <param name="ParentMax">The parent's max value</param>
        /// <returns>The Target value if it's valid, 
        /// if it's not, the nearest valid value</returns>
        protected int CheckValue(int Target, int MyMax, int ParentMax, ref bool changed)
        {
            int val = Target;
            // A container with no size pins the axis at 0 without flagging a change.
            if (ParentMax <= 0)
            {
                val = 0;
            }
            //If I'm smaller than the parent, I should be positioned at 0,0 of parent
            else if (MyMax <= ParentMax)
            {
                val = 0;
                changed = true;
            }
            //If we are trying to move beyond the possible borders, let's just stop at the border
            else if (Target > 0)
            {
                changed = true;
                val = 0;
            }
            else if (MyMax + Target < ParentMax)
            {
                changed = true;
                if (Target != 0)
                {
                    val = ParentMax - MyMax;
                }
            }
            return val;
        }

        long initTicks = 0;
        int xAntMov = 0, yAntMov = 0;
        long anttime = 0;
        double speedX = 0, speedY = 0;
        double acumulativespeedX = 0, acumulativespeedY = 0;

#region Event Handlers
        void MovingObject_MouseMove(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            updateSpeed(new System.Drawing.Point(args.X, args.Y));
        }

        bool MouseIsDown = false;
        void MovingObject_MouseUp(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            MouseIsDown = false;
            // Drag speed is in pixels per millisecond with the opposite sign; it is capped at ±1
            // and scaled by 6.5 to give the initial coast speed.
            speed2 = -acumulativespeedX;
            speedY2 = -acumulativespeedY;
            //Setting decent speed boundaries
            if (speed2 > 1) speed2 = 1;
            if (speed2 < -1) speed2 = -1;
            if (speedY2 > 1) speedY2 = 1;
            if (speedY2 < -1) speedY2 = -1;
            speed2 *= 6.5;
            speedY2 *= 6.5;

            X0 = MovingObject.X;
            Y0 = MovingObject.Y;
            VX0 = speed2;
            VY0 = speedY2;
            initTicks = Environment.TickCount;
            timer.Enabled = true;
            // Ticks every 40 ms until the speed crosses zero.
            timer.Interval = 40;
        }

        void MovingObject_MouseDown(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            MouseIsDown = true;
            speedX = 0; speedY = 0;
            acumulativespeedX = 0; acumulativespeedY = 0; ;
            anttime = Environment.TickCount;
            xAntMov = args.X; yAntMov = args.Y;
        }

        double speed2 = 0, speedY2 = 0, VX0, VY0;
        int X0, Y0;
        void timer_Tick(object sender, EventArgs e)
        {
            if (!MouseIsDown && (speed2 != 0 || speedY2 != 0))
            {
                float sig = Math.Sign(speed2);
                float sigY = Math.Sign(speedY2);
                // t is in tens of milliseconds. Position follows x = x0 + v0·t - ½·a·t², with a
                // opposing the initial direction of motion.
                double t = (Environment.TickCount - initTicks) / 10d;
                double ACEL0 = 0.045500000000000006;
                int X_t = (int)(X0 + VX0 * t - 0.5 * sig * ACEL0 * Math.Pow(t, 2));
                int Y_t = (int)(Y0 + VY0 * t - 0.5 * sigY * ACEL0 * Math.Pow(t, 2));
                speed2 = VX0 - ACEL0 * t * sig;
                speedY2 = VY0 - ACEL0 * t * sigY;
                // Once speed changes sign the axis halts where it is instead of moving backwards.
                if (sig != Math.Sign(speed2))
                {
                    X_t = MovingObject.X;
                    speed2 = 0;
                }
                if (sigY != Math.Sign(speedY2))
                {
                    speedY2 = 0;
                    Y_t = MovingObject.Y;
                }
                if (CheckBounds)
                {
                    EnsureBounds(X_t, Y_t);
                }
                else
                {
                    MovingObject.Move(X_t, Y_t);
                }
            }
            else
            {
                timer.Enabled = false;
            }
        }

        private void updateSpeed(System.Drawing.Point point)
        {
            // A zero interval is treated as 1 ms to avoid dividing by zero.
            double tim = Environment.TickCount - anttime;
            anttime = Environment.TickCount;
            if (tim == 0)
            {
                tim = 1;
            }
            // Speed is only sampled on an axis that can scroll and when the finger moved or more
            // than 100 ms passed, so a pause before lifting yields a near-zero flick.
            if ((xAntMov != point.X || tim > 100) && MovingObject.Width > Container.Width)
            {
                speedX = (xAntMov - point.X) / (double)tim;
                acumulativespeedX = speedX;
                if (Math.Sign(speedX) != Math.Sign(acumulativespeedX)) acumulativespeedX = speedX;
                xAntMov = point.X;
            }
            if ((yAntMov != point.Y || tim > 100) && MovingObject.Height > Container.Height)
            {
                speedY = (yAntMov - point.Y) / (double)tim;
                acumulativespeedY = speedY;
                if (Math.Sign(speedY) != Math.Sign(acumulativespeedY)) acumulativespeedY = speedY;
                yAntMov = point.Y;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unhooks all handlers added in the constructor and stops and disposes the timer.
        /// </summary>
        public void Dispose()
        {
// We remove all the events that we had setup to make the movement (synchronize)
            MovingObject.MouseDownEvent -= new System.Windows.Forms.MouseEventHandler(Widget_MouseDown);
            MovingObject.MouseUpEvent -= new System.Windows.Forms.MouseEventHandler(Widget_MouseUp);
            MovingObject.MouseMoveEvent -= new System.Windows.Forms.MouseEventHandler(Widget_MouseMove);
            MovingObject.Resized -= new EventHandler(Both_Resized);

            MovingObject.MouseDownEvent -= new System.Windows.Forms.MouseEventHandler(MovingObject_MouseDown);
            MovingObject.MouseUpEvent -= new System.Windows.Forms.MouseEventHandler(MovingObject_MouseUp);
            MovingObject.MouseMoveEvent -= new System.Windows.Forms.MouseEventHandler(MovingObject_MouseMove);

            timer.Tick -= new EventHandler(timer_Tick);
            timer.Enabled = false;
            timer.Dispose();
        }

        #endregion
    }
}
