/*
 * String values stored per row and key, then committed.
 */
namespace ThrottleLauncher.PluginFrameWork
{
    public interface Store
    {
        void Clear();
        void Set(int row, string key, string value);
        string Get(int row, string key);
        void Commit();
    }
}
