using System;

namespace ThrottleLibrary.model.physics.movements
{
    /// <summary>
    /// Moves an element to (TargetX, TargetY) in Time milliseconds, slowing down at the end, then
    /// stops.
    /// </summary>
    public class GoToMovement : Movement
    {
        public GoToMovement(RootObject o) : base(o)
        {
        }

        public override void Start()
        {
            base.Start();
            Timer.AddTimer(new EventHandler(Tick));
        }

        public override void Stop()
        {
            Timer.RemoveTimer(new EventHandler(Tick));
            base.Stop();
        }

        private void Tick(object sender, EventArgs e)
        {
            double p = Time <= 0 ? 1 : (Environment.TickCount - InitTicks) / (double)Time;
            Action_Before_Tick();
            if (p >= 1)
            {
                MovingObject.Move(TargetX, TargetY);
                Action_After_Tick();
                Stop();
                return;
            }
            double f = 1 - (1 - p) * (1 - p);
            MovingObject.Move(InitX + (int)((TargetX - InitX) * f), InitY + (int)((TargetY - InitY) * f));
            Action_After_Tick();
        }
    }
}
