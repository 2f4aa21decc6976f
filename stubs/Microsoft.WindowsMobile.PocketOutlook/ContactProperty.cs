// Stand-in for Microsoft.WindowsMobile.PocketOutlook.ContactProperty: the properties a contact
// chooser can ask for.
namespace Microsoft.WindowsMobile.PocketOutlook
{
    public enum ContactProperty
    {
        AllPhone
    }
}
