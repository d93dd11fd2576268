/*
 * Base for loaders that each turn one XML element into an object. Subclasses decide which elements
 * they accept and build them. Shared helpers read the type and id attributes and store a built
 * object both in a field of its parent and in the scheme's variable table under the same name.
 */
using System;
using System.Xml;
using System.Reflection;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.FSM
{
    public abstract class BaseNodeLoader
    {
        protected GameScheme _schemeLoader;

        public BaseNodeLoader(GameScheme schemeLoader)
        {
            _schemeLoader = schemeLoader;
        }

        public abstract bool CanLoadNode(XmlNode node);
        public abstract object LoadNode(XmlNode node, object parent);
        
        protected Type GetNodeType(XmlNode node)
        {
            XmlAttribute typeAttribute = node.Attributes["type"];
            // The type name is resolved with throwOnError set, so an unknown name throws instead
            // of returning null; only a missing attribute gives null.
            return (typeAttribute != null) ? Type.GetType(typeAttribute.Value, true) : null;
        }
        protected bool AssignObjectToVariable(XmlNode node, object parent, object obj)
        {
            XmlAttribute variable = node.Attributes["variable"];
            if(variable != null && parent != null)
            {
                string variableName = variable.Value;
                FieldInfo variableInfo = parent.GetType().GetField(variableName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                variableInfo.SetValue(parent, obj);
                _schemeLoader.SetVariable(variableName, obj);
            }
            // True whenever the attribute exists, even if parent was null and nothing was stored.
            return variable != null;
        }

        protected string GetNodeID(XmlNode node)
        {
            XmlAttribute idAttribute = node.Attributes["id"];
            return (idAttribute != null) ? idAttribute.Value : null; 
        }
    }//class BaseNodeLoader
}//namespace Fensavex.Framework.FSM
