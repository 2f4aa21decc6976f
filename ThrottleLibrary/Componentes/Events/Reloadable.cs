namespace ThrottleLibrary.Componentes.Events
{
    /// <summary>
    /// Something a script's Reload builds anew from its source.
    /// </summary>
    public interface Reloadable
    {
        void Reload();
    }
}
