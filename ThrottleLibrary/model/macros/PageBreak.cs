using System.Xml;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.macros
{
    /// <summary>
    /// Where a layout starts a new row, and a paged row a new page.
    /// </summary>
    public class PageBreak : IMacro
    {
        public PageBreak(XmlNode node, PageContainerWrapper GlobalContainer)
            : base(node, GlobalContainer)
        {
            ClickTransparent = true;
            AutoSize = false;
        }
    }
}
