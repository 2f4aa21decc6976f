/*
 * A singleton that relays Pocket Outlook item notifications. The private constructor, run once by
 * the static field, subscribes to POOMHelper.OutlookItemChanged and raises Changed only for
 * contact items.
 */
using OpenNETCF.WindowsCE.POOM;

namespace ThrottleLibrary.Componentes.Grupos
{
    /// <summary>
    /// Tells when the contacts of the phone change, as Pocket Outlook's notifications say.
    /// </summary>
    public class ContactsChange
    {
        public delegate void ContactsChanged();

        public event ContactsChanged Changed;

        private static ContactsChange instance = new ContactsChange();

        public static ContactsChange Instance
        {
            get { return instance; }
        }

        private ContactsChange()
        {
            POOMHelper.OutlookItemChanged += delegate(PIMNotificationMessage notification, PIMItemType itemType, int itemOID, int databaseOID)
            {
                if (itemType == PIMItemType.Contact) OnChanged();
            };
        }

        internal void OnChanged()
        {
            // The delegate is copied to a local so a handler removed between the check and the
            // call cannot leave it null.
            ContactsChanged changed = Changed;
            if (changed != null) changed();
        }
    }
}
