namespace ThrottleLibrary.model.effects
{
    /// <summary>
    /// A passing change of an element's geometry: Apply changes it, RevertState restores it, and
    /// a second RevertState does nothing.
    /// </summary>
    public abstract class Transformation
    {
        private RootObject obj;
        private bool applied = false;

        protected Transformation(RootObject obj)
        {
            this.obj = obj;
        }

        public RootObject Object { get { return obj; } }

        public void Apply()
        {
            if (applied) return;
            applied = true;
            DoApply();
        }

        public void RevertState()
        {
            if (!applied) return;
            applied = false;
            DoRevert();
        }

        protected abstract void DoApply();
        protected abstract void DoRevert();
    }
}
