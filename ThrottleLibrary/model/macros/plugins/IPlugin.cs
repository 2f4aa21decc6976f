namespace ThrottleLibrary.model.macros.plugins
{
    /// <summary>
    /// A plugin as the launcher hosts it.
    /// </summary>
    public interface IPlugin
    {
    }
}
