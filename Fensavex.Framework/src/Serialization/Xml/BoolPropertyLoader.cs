/*
 * Converts an element's inner text with Convert.ToBoolean. LoadNode sets the parent's property
 * named after the element and returns the parent. ParseNode returns the value alone. "True"
 * parses; "1" throws FormatException.
 */
using System;
using System.Xml;

namespace Fensavex.Framework.Serialization.Xml
{
    public class BoolPropertyLoader : INodeLoader, INodeParser
    {
        #region INodeLoader Members

        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            bool value = Convert.ToBoolean(node.InnerText);
            PropertyHelper.SetProperty(node.Name, value, parentObj);
            return parentObj;
        }

        #endregion

        #region INodeParser Members

        public object ParseNode(XmlNode node, NodeLoadingContext context)
        {
            return Convert.ToBoolean(node.InnerText);
        }

        #endregion
    }
}
