using System.Drawing;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// How a derived image is made from its source: "CROP" keeps rect of the source, "RESIZE"
    /// scales the source to rect's size.
    /// </summary>
    public class StoreData
    {
        public Rectangle rect;
        public string sourcePath;
        public string operation;

        public StoreData(Rectangle rect, string sourcePath, string operation)
        {
            this.rect = rect;
            this.sourcePath = sourcePath;
            this.operation = operation;
        }
    }
}
