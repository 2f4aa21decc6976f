/*
 * Base event arguments whose Handled flag can only latch to true through its setter; the objects
 * that handled the event go in a lazily created list, and clearHandled resets both.
 */
#region Using directives

using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace ThrottleLibrary.model
{
    public class TLEventArgs {
        private bool handled;
        public bool Handled { get { return handled; } set { handled = handled || value; } }
        internal void clearHandled() { Handlers.Clear(); handled = false; }
        public List<RootObject> Handlers { //Proper way to mark as Handled, stores who done it
            get {if (handlers == null) handlers = new List<RootObject>(); return handlers;}
        }
        private List<RootObject> handlers;
        public TLEventArgs()
		{
		}
	}
}
