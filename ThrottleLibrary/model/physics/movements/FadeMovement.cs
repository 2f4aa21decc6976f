/*
 * Fades a container linearly from the transparency it has at Start toward TargetTransparency,
 * following the step value p that the base movement passes in.
 */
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
        }

        protected override void Step(double p)
        {
            // From 200 toward 100, p = 0.5 gives 200 + (100 - 200) * 0.5 = 150.
            container.Transparency = (byte)(initTransparency + (TargetTransparency - initTransparency) * p);
        }
    }
}
