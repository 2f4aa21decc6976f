// Stand-in for Microsoft.WindowsMobile.PocketOutlook.Contact: a contact of the PIM file, an
// element <contact id fileas firstname lastname categories mobiletelephonenumber
// hometelephonenumber businesstelephonenumber/>.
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

        public override string ToString()
        {
            return FileAs;
        }
    }
}
