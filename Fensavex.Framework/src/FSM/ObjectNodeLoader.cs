/*
 * Builds a generic object from an object element and loads its children into it; the first object
 * loaded becomes the scheme's root.
 */
using System;
using System.Xml;

namespace Fensavex.Framework.FSM
{
    public class ObjectNodeLoader : BaseNodeLoader
    {
        public ObjectNodeLoader(GameScheme schemeLoader)
            : base(schemeLoader)
        {
        }

        public override bool CanLoadNode(XmlNode node)
        {
            return "object" == node.Name;
        }
        public override object LoadNode(XmlNode node, object parent)
        {
            Type objectType = GetNodeType(node);

            object obj = null;
            if (objectType != null)
            {
                obj = Activator.CreateInstance(objectType);

                // assign instance to variable
                if (_schemeLoader.RootObject == null)
                {
                    _schemeLoader.RootObject = obj;
                }
                else
                {
                    AssignObjectToVariable(node, parent, obj);
                }
            }

            // load all child nodes for object
            for (int i = 0; i < node.ChildNodes.Count; ++i)
            {
                _schemeLoader.LoadObjectFromNode(node.ChildNodes[i], obj);
            }

            return obj;
        }
    }//class ObjectNodeLoader
}
