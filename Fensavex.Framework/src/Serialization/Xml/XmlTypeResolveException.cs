/*
 * Exception that keeps the tag name given to its constructor; its message is the default, since
 * none is passed to the base.
 */
using System;

namespace Fensavex.Framework.Serialization.Xml
{
    public class XmlTypeResolveException : Exception
    {
        private string _tagName;

        public XmlTypeResolveException(string tagName)
        {
            _tagName = tagName;
        }

        public string TagName
        {
            get { return _tagName; }
        }
    }
}
