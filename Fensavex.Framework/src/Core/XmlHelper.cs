/*
 * Returns the first direct child of an XML node whose name matches exactly, or null when none
 * does; deeper descendants are not searched.
 */
using System.Xml;

namespace Fensavex.Framework.Core
{
    public class XmlHelper
    {
        public static XmlNode FindChildByTagName(string tagName, XmlNode rootNode)
        {
            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                XmlNode child = rootNode.ChildNodes[i];
                if (child.Name == tagName)
                {
                    return child;
                }
            }

            return null;
        }

    }
}
