// Stand-in for Microsoft.WindowsMobile.PocketOutlook.Contact: a contact of the PIM file, an
// element <contact id fileas firstname lastname categories mobiletelephonenumber
// hometelephonenumber businesstelephonenumber picture/>, picture a file under the device root.
using System;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Contact
    {
        private XmlElement element;

        internal Contact(XmlElement element)
        {
            this.element = element;
        }

        public ItemId ItemId
        {
            get { return new ItemId(int.Parse(element.GetAttribute("id"))); }
        }

        public string FirstName { get { return element.GetAttribute("firstname"); } }
        public string LastName { get { return element.GetAttribute("lastname"); } }
        public string Categories { get { return element.GetAttribute("categories"); } }
        public string MobileTelephoneNumber { get { return element.GetAttribute("mobiletelephonenumber"); } }
        public string HomeTelephoneNumber { get { return element.GetAttribute("hometelephonenumber"); } }
        public string BusinessTelephoneNumber { get { return element.GetAttribute("businesstelephonenumber"); } }

        public string FileAs
        {
            get
            {
                string fileAs = element.GetAttribute("fileas");
                return fileAs.Length > 0 ? fileAs : (FirstName + " " + LastName).Trim();
            }
        }

        /// <summary>
        /// The contact's photo, or null when it has none.
        /// </summary>
        public Bitmap Picture
        {
            get
            {
                string file = element.GetAttribute("picture");
                if (file.Length == 0) return null;
                return new Bitmap(Path.Combine(Environment.GetEnvironmentVariable("TL_DEVICE_ROOT") ?? "", file));
            }
        }

        /// <summary>
        /// The phone's contact card: the name and numbers, closed with OK.
        /// </summary>
        public void ShowDialog()
        {
            using (System.Windows.Forms.Form card = new System.Windows.Forms.Form())
            {
                System.Windows.Forms.Label text = new System.Windows.Forms.Label();
                text.Dock = System.Windows.Forms.DockStyle.Fill;
                text.Text = FileAs + "\n" + MobileTelephoneNumber + "\n" + HomeTelephoneNumber + "\n" + BusinessTelephoneNumber;
                card.Text = FileAs;
                card.Controls.Add(text);
                card.Menu = new System.Windows.Forms.MainMenu();
                card.Menu.MenuItems.Add("OK", delegate { card.Close(); });
                card.ShowDialog();
            }
        }

        public override string ToString()
        {
            return FileAs;
        }
    }
}
