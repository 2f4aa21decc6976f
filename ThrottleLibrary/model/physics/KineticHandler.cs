/*
 * Adds a flick-and-glide to the dragging of BasicMovementHandler. While the pointer is down,
 * updateSpeed samples the pointer speed on each axis where the content is oversized, and the
 * release turns that speed into an initial velocity and starts a shared timer. Each tick computes
 * a decelerating position from the release position, velocity and elapsed time. An axis stops when
 * its velocity reverses, and both stop when the content passes a 10% margin beyond an edge. Bounds
 * checking is off so the glide can overshoot, and once motion ends an animated move brings the
 * content back inside.
 */
using System;
using ThrottleLibrary.model;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.physics
{
    public class KineticHandler:BasicMovementHandler
    {
        /// <summary>
        /// True between press and release; a tick that runs while it is set ends the glide.
        /// </summary>
        private bool MouseIsDown;
        /// <summary>
        /// Current glide velocity per axis; the glide continues while either one is non-zero.
        /// </summary>
        private double speed2;
        private double speedY2;
        /// <summary>
        /// Position, velocity and start time captured at release; every tick evaluates the motion
        /// from these values rather than from the previous tick.
        /// </summary>
        private double VX0;
        private double VY0;
        private int X0;
        private int Y0;
        private long initTicks;

        /// <summary>
        /// Last pointer coordinates and time seen by updateSpeed, used to measure speed since the
        /// previous sample.
        /// </summary>
        private int xAntMov;
        private int yAntMov;
        private long anttime;

        private double speedX = 0;
        private double speedY = 0;
        private double acumulativespeedX = 0;
        private double acumulativespeedY = 0;

        /// <summary>
        /// Both these handlers and the base drag handlers are attached to the same events, so one
        /// pointer move both drags the content and samples its speed.
        /// </summary>
        public KineticHandler(RootObject MovingObject,IContainer BoundedContainer)
        :base(MovingObject,BoundedContainer)
        {
            CheckBounds = false;
            MovingObject.MouseDown += new TLMouseEventHandler(MovingObject_MouseDown);
            MovingObject.MouseUp += new TLMouseEventHandler(MovingObject_MouseUp);
            MovingObject.MouseMove += new TLMouseEventHandler(MovingObject_MouseMove);
        }

        void MovingObject_MouseMove(model.RootObject sender, TLMouseEventArgs args)
        {
            updateSpeed(args.Point);
            args.Handled = true;
        }

        /// <summary>
        /// The release velocity is the last measured pointer speed, negated because updateSpeed
        /// measures previous minus current. It is clamped to ±2 px per ms, then scaled by 1.4 ×
        /// Acceleration. The start position, velocity and time are kept for the motion formula used
        /// on each tick. The speed is measured once more at the release, so a pointer held still
        /// for over 100 ms releases with none.
        /// </summary>
        void MovingObject_MouseUp(model.RootObject sender, TLMouseEventArgs args)
        {
            updateSpeed(args.Point);
            MouseIsDown = false;
            speed2 = -acumulativespeedX;
            speedY2 = -acumulativespeedY;
            if (speed2 > 2)
                speed2 = 2;
            if (speed2 < -2)
                speed2 = -2;
            if (speedY2 > 2)
                speedY2 = 2;
            if (speedY2 < -2)
                speedY2 = -2;

            // With Acceleration 1, a clamped speed of 2 starts the glide at 2.8.
            speed2 *= 1.4 * GlobalSettings.Acceleration;
            speedY2 *= 1.4 * GlobalSettings.Acceleration;
            X0 = MovingObject.X;
            Y0 = MovingObject.Y;
            VX0 = speed2;
            VY0 = speedY2;
            initTicks = System.Environment.TickCount;
            Timer.AddTimer(new EventHandler(timer_Tick));
        }

        /// <summary>
        /// Resets every speed sample so a new flick never inherits the previous one, and seeds the
        /// sample point with the press position and time.
        /// </summary>
        private void MovingObject_MouseDown(model.RootObject sender, TLMouseEventArgs args)
        {
            MouseIsDown = true;
            speedX = 0;
            speedY = 0;
            acumulativespeedX = 0;
            acumulativespeedY = 0;
            anttime = System.Environment.TickCount;
            xAntMov = args.Point.X;
            yAntMov = args.Point.Y;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (!MouseIsDown)
            {
                if ((speed2 != 0) || (speedY2 != 0))
                {
                    float s = Math.Sign(speed2);
                    float s2 = Math.Sign(speedY2);

                    // Elapsed time since release, in units of 10 ms.
                    double delta = (System.Environment.TickCount - initTicks) / 10.0;

                    // Deceleration that opposes the direction of travel; with Friction 1 it is
                    // 0.05.
                    double a = 0.05 * GlobalSettings.Friction;

                    // Uniform deceleration, position = start + v·t − ½·a·t². With VX0 = 1.4 and a
                    // = 0.05 the velocity reaches zero at t = 28 (280 ms), after the content
                    // travels 1.4·28 − 0.5·0.05·784 = 19.6 pixels.
                    int x = (int)(X0 + VX0 * delta - 0.5 * s * a * Math.Pow(delta, 2));
                    int y = (int)(Y0 + VY0 * delta - 0.5 * s2 * a * Math.Pow(delta, 2));
                    // The overshoot margin is 10% of the container: with container 300 and content
                    // 500, x must stay within -230..30.
                    int inside = (int)(Container.Width * 0.1);
                    int insideY = (int)(Container.Height * 0.1);

                    bool outX = (((MovingObject.Width > Container.Width) && ((x > inside) ||
                                    (x < Container.Width - MovingObject.Width - inside))));
                    bool outY = (((MovingObject.Height > Container.Height) && ((y > insideY) ||
                                    (y < Container.Height - MovingObject.Height - insideY))));
                    // Passing the margin on either axis stops both axes.
                    if (outX || outY)
                    {
                        speed2 = 0;
                        speedY2 = 0;
                    }
                    else
                    {
                        speed2 = VX0 - a * delta * s;
                        speedY2 = VY0 - a * delta * s2;
                    }
                    // Once the velocity changes sign the formula would carry the content back, so
                    // the axis holds its current position and stops. An axis zeroed because the
                    // other axis crossed the margin is held the same way.
                    if ((s != Math.Sign(speed2)) && (!outX))
                    {
                        x = MovingObject.X;
                        speed2 = 0;
                    }
                    if ((s2 != Math.Sign(speedY2)) && (!outY))
                    {
                        speedY2 = 0;
                        y = MovingObject.Y;
                    }
                    if (CheckBounds)
                    {
                        EnsureBounds(x, y);
                    }
                    else
                    {
                        MovingObject.Move(x, y);
                    }
                    UpdateVariables();
                    return;
                }
            }
            // Reached when the glide has stopped or the pointer is down. A 300 ms animated move
            // returns the content inside the bounds if any axis needed adjusting, and publishes
            // the position it ends at. After that the timer is removed.
            if (!CheckBounds)
            {
                bool outX = false;
                bool outY = false;
                // CheckValue flags a coordinate that lies outside the allowed range or that needs
                // centring; the animated move runs only when either axis is flagged.
                int checkX = CheckValue(MovingObject.X, MovingObject.Width, Container.Width, ref outX);
                int checkY = CheckValue(MovingObject.Y, MovingObject.Height, Container.Height, ref outY);
                if (outX || outY)
                {
                    movements.GoToMovement back = new movements.GoToMovement(MovingObject) { Time = 300, TargetX = checkX, TargetY = checkY };
                    back.Stoped += delegate { UpdateVariables(); };
                    back.Start();
                }
            }
            // Removal uses a fresh delegate, which matches the one added at release by target and
            // method.
            Timer.RemoveTimer(new EventHandler(timer_Tick));

            UpdateVariables();
        }
        /// <summary>
        /// Speed is the previous coordinate minus the current one over the elapsed ms, with zero
        /// elapsed treated as 1 to avoid dividing by zero. An axis is resampled when the pointer
        /// moved on it or more than 100 ms passed, and only when the content is larger than the
        /// container there. Moving from 200 to 180 in 10 ms gives 2.
        /// </summary>
        private void updateSpeed(System.Drawing.Point point)
        {
            double anticrono = System.Environment.TickCount - anttime;
            anttime = System.Environment.TickCount;
            if (anticrono == 0)
                anticrono = 1;
            if ((xAntMov != point.X) || (anticrono > 100))
            {
                if (MovingObject.Width > Container.Width)
                {
                    speedX = (xAntMov - point.X) / anticrono;
                    acumulativespeedX = speedX;
                    if (Math.Sign(speedX) != Math.Sign(acumulativespeedX))
                    {
                        acumulativespeedX = speedX;
                    }
                    xAntMov = point.X;
                }
            }
            if ((yAntMov != point.Y) || (anticrono > 100))
            {
                if (MovingObject.Height > Container.Height)
                {
                    speedY = (yAntMov - point.Y) / anticrono;
                    acumulativespeedY = speedY;
                    if (Math.Sign(speedY) != Math.Sign(acumulativespeedY))
                    {
                        acumulativespeedY = speedY;
                    }
                    yAntMov = point.Y;
                }
            }
        }

        /// <summary>
        /// Detaches the glide handlers before the base detaches its own.
        /// </summary>
        public override void Dispose()
        {
            MovingObject.MouseDown -= new TLMouseEventHandler(MovingObject_MouseDown);
            MovingObject.MouseUp -= new TLMouseEventHandler(MovingObject_MouseUp);
            MovingObject.MouseMove -= new TLMouseEventHandler(MovingObject_MouseMove);
            base.Dispose();
        }
    }
}
