namespace ThrottleLibrary.Componentes.Grupos
{
    /// <summary>
    /// Tells when the contacts of the phone change.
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

        internal void OnChanged()
        {
            ContactsChanged changed = Changed;
            if (changed != null) changed();
        }
    }
}
