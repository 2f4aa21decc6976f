/*
 * Contract for disposable plugins: Init takes startup arguments, and SendMessage takes later
 * key-value messages.
 */
using System;
using System.Collections.Generic;

namespace ThrottleLauncher.PluginFrameWork
{
    public interface ActionPlugin : IDisposable
    {
        void Init(Dictionary<string, string> arguments);
        void SendMessage(Dictionary<string, string> arguments);
    }
}
