/*
 * Declares the delegate types for the model's events. Each one passes the RootObject that raised
 * the event and an argument object specific to that event, and the invalidation delegate also
 * passes the affected rectangle.
 */
using System.Drawing;

namespace ThrottleLibrary.model
{
    public delegate void TLEventHandler(RootObject sender, TLEventArgs args);
    public delegate void TLMouseEventHandler(RootObject sender, TLMouseEventArgs args);
    public delegate void TLKeyEventHandler(RootObject sender, TLKeyEventArgs args);
    public delegate void TLPaintEventHandler(RootObject sender, TLPaintEventArgs args);
    public delegate void TLResizedEventHandler(RootObject sender, TLResizedEventArgs args);
    public delegate void TLMovedEventHandler(RootObject sender, TLMovedEventArgs args);
    /// <summary>
    /// rect is in the parent's coordinates; args is null when raised by Invalidate.
    /// </summary>
    public delegate void TLInvalidatedEventHandler(RootObject sender, TLEventArgs args, Rectangle rect);
    /// <summary>
    /// Handlers receive both the old and the new state, so they can react to the transition itself.
    /// </summary>
    public delegate void TLStatusChangedEventHandler(RootObject sender, TLStatusChangedArgs args);
}
