using System;

namespace ThrottleLibrary.model.physics.movements
{
    /// <summary>
    /// Takes a container's Transparency to TargetTransparency in Time milliseconds, then stops.
    /// </summary>
    public class FadeMovement : Movement
    {
        private IContainer container;
        private int initTransparency;

        public FadeMovement(IMacro o) : base(o)
        {
            container = o;
        }

        public override void Start()
        {
            initTransparency = container.Transparency;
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
                container.Transparency = (byte)TargetTransparency;
                Action_After_Tick();
                Stop();
                return;
            }
            container.Transparency = (byte)(initTransparency + (TargetTransparency - initTransparency) * p);
            Action_After_Tick();
        }
    }
}
