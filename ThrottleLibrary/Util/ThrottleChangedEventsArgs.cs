/*
 * Adds no members to EventArgs, so raising the event is the only information it carries.
 */
using System;

namespace ThrottleLibrary.Util
{
    public class ThrottleChangedEventsArgs : EventArgs
    {
    }
}
