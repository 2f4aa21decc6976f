// Stand-in for Microsoft.WindowsMobile.Status.RegistryState of the Windows Mobile SDK: tells when
// a registry value (in Mono's registry) changes, looking at it twice a second (see StateBase).
using Microsoft.Win32;

namespace Microsoft.WindowsMobile.Status
{
    public class RegistryState : StateBase
    {
        private string key, valueName;

        public RegistryState(string key, string valueName, bool trackChanges)
        {
            this.key = key;
            this.valueName = valueName;
            Track(trackChanges, 500);
        }

        public override object CurrentValue
        {
            get { return Registry.GetValue(key, valueName, null); }
        }
    }
}
