using System.Drawing;

namespace ThrottleLibrary.model.effects
{
    /// <summary>
    /// Shrinks an element by the skin's clicked reduction, in pixels on each side, around its
    /// centre.
    /// </summary>
    public class ZoomTransformation : Transformation
    {
        private int reduction;
        private Rectangle saved;

        public ZoomTransformation(RootObject o, int reduction) : base(o)
        {
            this.reduction = reduction;
        }

        protected override void DoApply()
        {
            saved = Object.Bounds;
            int r = System.Math.Min(reduction, System.Math.Min(saved.Width, saved.Height) / 2);
            Object.Move(saved.X + r, saved.Y + r);
            Object.Resize(saved.Width - 2 * r, saved.Height - 2 * r);
        }

        protected override void DoRevert()
        {
            Object.Move(saved.X, saved.Y);
            Object.Resize(saved.Width, saved.Height);
        }
    }
}
