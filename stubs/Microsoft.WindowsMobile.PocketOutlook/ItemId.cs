// Stand-in for Microsoft.WindowsMobile.PocketOutlook.ItemId: the object id of a PIM item.
namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class ItemId
    {
        private int oid;

        public ItemId(int oid)
        {
            this.oid = oid;
        }

        public override string ToString()
        {
            return oid.ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is ItemId && ((ItemId)obj).oid == oid;
        }

        public override int GetHashCode()
        {
            return oid;
        }
    }
}
