namespace ThrottleLibrary.model
{
    /// <summary>
    /// Normal, Pressed while a pointer is down on the element, Selected for the current page's
    /// button.
    /// </summary>
    public enum States
    {
        Normal,
        Pressed,
        Selected
    }
}
