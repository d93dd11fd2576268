/*
 * Builds objects from XML by handing each node to the registered loaders in registration order.
 * The first loader whose CanLoadNode accepts the node produces the object, and a node that no
 * loader accepts yields null. The scheme also stores named variables and a root object.
 */
using System.Xml;
using System.Collections.Generic;

namespace Fensavex.Framework.FSM
{
    public class GameScheme
    {
        Dictionary<string, object> _variables;
        object _rootObject;
        List<BaseNodeLoader> _loaders;


        public GameScheme()
        {
            _variables = new Dictionary<string, object>();
            _rootObject = null;
            _loaders = new List<BaseNodeLoader>(16);
        }

        public void RegisterLoader(BaseNodeLoader loader)
        {
            _loaders.Add(loader);
        }

        public object GetVariable(string varName)
        {
            // An unknown name throws KeyNotFoundException; SetVariable adds a name or overwrites
            // it.
            return _variables[varName];
        }

        public void SetVariable(string varName, object variable)
        {
            _variables[varName] = variable;
        }

        public object Load(string xml)
        {
            XmlDocument xdoc = new XmlDocument();
            // With no resolver, DTDs and other external resources referenced by the XML are not
            // fetched.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(xml);
            return LoadObjectFromNode(xdoc.DocumentElement, null);
        }

        public object LoadObjectFromNode(XmlNode node, object parent)
        {
            foreach (BaseNodeLoader loader in _loaders)
            {
                if (loader.CanLoadNode(node))
                {
                    return loader.LoadNode(node, parent);
                }
            }

            return null;
        }

        public object RootObject
        {
            get
            {
                return _rootObject;
            }
            set
            {
                _rootObject = value;
            }
        }
    }
}
