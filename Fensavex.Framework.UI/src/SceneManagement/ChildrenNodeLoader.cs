/*
 * Loads each non-comment child XML node through the loader mapped to its tag name and adds the
 * result to the parent container in document order. The children are attached to the parent, so
 * the method returns null instead of them.
 */
using System.Xml;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Node loader for children nodes
    /// </summary>
    public class ChildrenNodeLoader : INodeLoader
    {
        #region INodeLoader Members

        /// <summary>
        /// The parent must be a UIContainer. An unmapped tag throws XmlTypeResolveException, and a
        /// result that is not a UIContainer throws InvalidChildException; children added before the
        /// failure stay attached.
        /// </summary>
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            UIContainer parent = parentObj as UIContainer;
            if (parent == null)
            {
                throw new InvalidParentException();
            }

            if (node.ChildNodes != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes[i];
                    if (XmlNodeType.Comment != child.NodeType)
                    {
                        var loader = XmlTagNodeLoaderContainer.GetTagMapping(child.Name);
                        if (loader == null)
                        {
                            throw new XmlTypeResolveException(child.Name);
                        }
                        // The child loader receives the same parent object, not the container it
                        // creates.
                        UIContainer childContainer = loader.LoadNode(parentObj, child, context) as UIContainer;
                        if (childContainer == null)
                        {
                            throw new InvalidChildException();
                        }
                        parent.AddChild(childContainer);
                    }
                }
            }

            return null;
        }

        #endregion INodeLoader Members
    }
}
