using System.Drawing;

namespace TLStocks
{
    /// <summary>
    /// The stocks settings' pictures: the delete button's icon, a blank placeholder.
    /// </summary>
    public static class StockResources
    {
        public static Bitmap delete = new Bitmap(16, 16);
    }
}
