/*
 * Holds the state before and after a status change. Both are fixed at construction and exposed
 * read-only.
 */
namespace ThrottleLibrary.model
{
    public class TLStatusChangedArgs : TLEventArgs
    {
        private States oldState, newState;

        public TLStatusChangedArgs(States oldState, States newState)
        {
            this.oldState = oldState;
            this.newState = newState;
        }

        public States OldState { get { return oldState; } }
        public States NewState { get { return newState; } }
    }
}
