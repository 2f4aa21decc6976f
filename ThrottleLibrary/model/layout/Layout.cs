namespace ThrottleLibrary.model.layout
{
    /// <summary>
    /// Places a container's items; ResetLayout runs when items come or go.
    /// </summary>
    public abstract class Layout
    {
        /// <summary>
        /// The layout attribute of a panel or row.
        /// </summary>
        public enum LAYOUT { Free, Rows, Cols, Grid }

        public virtual void ResetLayout()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
