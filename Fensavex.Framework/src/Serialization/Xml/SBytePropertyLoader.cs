/*
 * Converts an element's inner text with Convert.ToSByte. LoadNode sets the parent's property named
 * after the element and returns the parent. ParseNode returns the value alone. "-128" parses;
 * "128" throws OverflowException.
 */
using System;
using System.Xml;

namespace Fensavex.Framework.Serialization.Xml
{
    public class SBytePropertyLoader : INodeLoader, INodeParser
    {
        #region INodeLoader Members

        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            sbyte value = Convert.ToSByte(node.InnerText);
            PropertyHelper.SetProperty(node.Name, value, parentObj);
            return parentObj;
        }

        #endregion

        #region INodeParser Members

        public object ParseNode(XmlNode node, NodeLoadingContext context)
        {
            return Convert.ToSByte(node.InnerText);
        }

        #endregion
    }
}
