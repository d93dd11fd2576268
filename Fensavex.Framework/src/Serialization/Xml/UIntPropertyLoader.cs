/*
 * Converts an element's inner text with Convert.ToUInt32. LoadNode sets the parent's property
 * named after the element and returns the parent. ParseNode returns the value alone. "0" parses;
 * "-1" throws OverflowException.
 */
using System;
using System.Xml;

namespace Fensavex.Framework.Serialization.Xml
{
    public class UIntPropertyLoader : INodeLoader, INodeParser
    {
        #region INodeLoader Members

        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            uint value = Convert.ToUInt32(node.InnerText);
            PropertyHelper.SetProperty(node.Name, value, parentObj);
            return parentObj;
        }

        #endregion

        #region INodeParser Members

        public object ParseNode(XmlNode node, NodeLoadingContext context)
        {
            return Convert.ToUInt32(node.InnerText);
        }

        #endregion
    }
}
