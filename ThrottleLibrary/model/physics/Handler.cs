namespace ThrottleLibrary.model.physics
{
    /// <summary>
    /// Moves the contents of a container under the pointer, as the scrollingmode attribute says.
    /// </summary>
    public abstract class Handler
    {
        public enum SCROLLINGMODE { None, Kinetic, WheelOfFortune, Static, Direct, Paged }

        private string name;

        /// <summary>
        /// The name the handler publishes its scroll variables under.
        /// </summary>
        public string Name
        {
            get { return name; }
            protected set { name = value; }
        }

        public virtual void Dispose()
        {
        }
    }
}
