/*
 * Converts an element's inner text with Convert.ToUInt16. LoadNode sets the parent's property
 * named after the element and returns the parent. ParseNode returns the value alone. "65535"
 * parses; "65536" throws OverflowException.
 */
using System;
using System.Xml;

namespace Fensavex.Framework.Serialization.Xml
{
    public class UShortPropertyLoader : INodeLoader, INodeParser
    {
        #region INodeLoader Members

        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            ushort value = Convert.ToUInt16(node.InnerText);
            PropertyHelper.SetProperty(node.Name, value, parentObj);
            return parentObj;
        }

        #endregion

        #region INodeParser Members

        public object ParseNode(XmlNode node, NodeLoadingContext context)
        {
            return Convert.ToUInt16(node.InnerText);
        }

        #endregion
    }
}
