using System.Collections.Generic;
using System.Xml;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The elements of a theme to build, in order. An if element is replaced by its own children
    /// when its condition, with the configuration variables put in, is True, and dropped
    /// otherwise.
    /// </summary>
    public static class FlowStatements
    {
        public static List<XmlNode> Filter(XmlNodeList nodes, Config cfg)
        {
            List<XmlNode> result = new List<XmlNode>();
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType != XmlNodeType.Element) continue;
                if (node.Name == "if")
                {
                    XmlAttribute condition = node.Attributes["condition"];
                    string value = condition == null ? "" : (cfg == null ? condition.Value : cfg.parse(condition.Value));
                    if (value.Trim().ToLower() == "true")
                        result.AddRange(Filter(node.ChildNodes, cfg));
                }
                else
                    result.Add(node);
            }
            return result;
        }
    }
}
