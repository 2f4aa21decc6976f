/*
 * Base class for timed animations of a RootObject. Start snapshots the object's position and the
 * tick count, raises Started and registers Tick with the shared Timer. Each Tick turns elapsed
 * milliseconds into a progress fraction and raises BeforeMovementTick. It then lets the subclass
 * place the object through Step, raises AfterMovementTick and calls Stop once the fraction reaches
 * 1. Subclasses supply Step; InitX, InitY and the target properties are available to them.
 */
using System;
using ThrottleLibrary.model.effects;

namespace ThrottleLibrary.model.physics.movements
{
    public abstract class Movement
    {
        public delegate void MovementTickEvent(Movement Sender);
        public event MovementTickEvent BeforeMovementTick;
        public event MovementTickEvent AfterMovementTick;
        public event MovementTickEvent Started;
        public event MovementTickEvent Stoped;

        private long initTicks = 0;
        public long InitTicks
        {
            get { return initTicks; }
            private set { initTicks = value; }
        }
        private int initX = 0;
        public int InitX
        {
            get { return initX; }
            private set { initX = value; }
        }
        private int initY = 0;
        public int InitY
        {
    	    get { return initY; }
    	    private set { initY = value; }
    	}
        /// <summary>
        /// Target values are set by callers and are not read by this class's own code.
        /// </summary>
        private int targetX = 0;
        public int TargetX
        {
            get { return targetX; }
            set { targetX = value; }
        }
        private int targetY = 0;
        public int TargetY
        {
            get { return targetY; }
            set { targetY = value; }
        }
        private int targetTransparency = 0;
        public int TargetTransparency
        {
            get { return targetTransparency; }
            set { targetTransparency = value; }
        }

        /// <summary>
        /// Duration of the movement in milliseconds from the tick count taken in Start, 210 by
        /// default.
        /// </summary>
        private int time = 210;
        public int Time
        {
            get { return time; }
            set { time = value; }
        }

        protected RootObject MovingObject;

        public Movement(RootObject MovingObject)
        {
            this.MovingObject = MovingObject;
        }

        public virtual void Start()
        {
            // The start position is captured here, so calling Start again restarts from wherever
            // the object is now.
            this.InitX = MovingObject.X;
            this.InitY = MovingObject.Y;
            this.InitTicks = Environment.TickCount;
            if (Started != null) Started(this);
            Timer.AddTimer(new EventHandler(Tick));
        }

        /// <summary>
        /// Leaves the timer and raises Stoped; it does not reset targets or the start snapshot.
        /// </summary>
        public virtual void Stop()
        {
            Timer.RemoveTimer(new EventHandler(Tick));
            if (Stoped != null) Stoped(this);
        }

        /// <summary>
        /// Puts the object where it is at p (0 to 1) of Time.
        /// </summary>
        protected abstract void Step(double p);

        private void Tick(object sender, EventArgs e)
        {
            // Progress is elapsed time over Time; for example, Time 210 and 105 ms elapsed give
            // 0.5. A Time of zero or less gives 1 at once, so the first tick jumps to the end and
            // stops.
            double p = Time <= 0 ? 1 : (Environment.TickCount - InitTicks) / (double)Time;
            Action_Before_Tick();
            // Step never receives more than 1, so a late tick still lands on the final position
            // while the unclamped p decides the stop.
            Step(Math.Min(p, 1));
            Action_After_Tick();
            if (p >= 1) Stop();
        }

        protected void Action_Before_Tick()
        {
            if (BeforeMovementTick != null) BeforeMovementTick(this);
        }

        protected void Action_After_Tick()
        {
            if (AfterMovementTick != null) AfterMovementTick(this);
        }
    }
}
