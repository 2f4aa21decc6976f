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

        protected override void Step(double p)
        {
            double f = 1 - (1 - p) * (1 - p);
            MovingObject.Move(InitX + (int)((TargetX - InitX) * f), InitY + (int)((TargetY - InitY) * f));
        }
    }
}
