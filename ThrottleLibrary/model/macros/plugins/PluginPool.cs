namespace ThrottleLibrary.model.macros.plugins
{
    /// <summary>
    /// The plugins of the launcher, whose windows are worked on their own thread.
    /// </summary>
    public class PluginPool
    {
        public delegate void VoidDelegate();
    }
}
