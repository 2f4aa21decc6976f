/*
 * Exposes a host's background image, its change event, and top offset.
 */
using System.Drawing;

namespace ThrottleLauncher.PluginFrameWork
{
    public interface PluginParent
    {
        event RowPlugin.BackChangedEvent BackgroundChanged;
        Image GetBackground();
        int Top { get; }
    }
}
