// Stand-in for Microsoft.WindowsMobile.Forms.ChooseContactDialog: the phone's contact chooser,
// a list of the PIM file's contacts, or of the chosen contact's phone numbers when only a
// property is to be chosen. OK and Cancel are the menu's two items.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace Microsoft.WindowsMobile.Forms
{
    public class ChooseContactDialog
    {
        public bool ChoosePropertyOnly;
        public ContactProperty[] RequiredProperties;
        public Contact SelectedContact;
        public string SelectedPropertyValue;

        /// <summary>
        /// RequiredProperties is never read, so every contact in the file is listed; the Windows
        /// Mobile dialog lists only the contacts that have those properties.
        /// </summary>
        public DialogResult ShowDialog()
        {
            List<Contact> contacts = new List<Contact>();
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            if (ChoosePropertyOnly && SelectedContact != null)
            {
                foreach (string phone in new string[] { SelectedContact.MobileTelephoneNumber, SelectedContact.HomeTelephoneNumber, SelectedContact.BusinessTelephoneNumber })
                    if (phone.Length > 0) list.Items.Add(phone);
            }
            else
            {
                using (OutlookSession session = new OutlookSession())
                    contacts.AddRange(session.Contacts.Items);
                foreach (Contact c in contacts)
                    list.Items.Add(c.ToString());
            }
            using (Form form = new Form())
            {
                form.Text = ChoosePropertyOnly ? "Choose a number" : "Choose a contact";
                form.Controls.Add(list);
                form.Menu = new MainMenu();
                form.Menu.MenuItems.Add("OK", delegate { form.DialogResult = list.SelectedIndex >= 0 ? DialogResult.OK : DialogResult.None; });
                form.Menu.MenuItems.Add("Cancel", delegate { form.DialogResult = DialogResult.Cancel; });
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    if (ChoosePropertyOnly && SelectedContact != null)
                        SelectedPropertyValue = (string)list.SelectedItem;
                    else
                        SelectedContact = contacts[list.SelectedIndex];
                }
                return result;
            }
        }
    }
}
