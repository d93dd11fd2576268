/*
 * Loads each non-comment child of an XML node through the loader registered for its tag, and adds
 * the resulting code-behind component to the parent container's component list. The parent must be
 * a UIContainer. Loading stops with an exception at the first unknown tag, or at a child whose
 * loader does not produce a CodeBehindComponent; components added before that point stay on the
 * parent.
 */
using System.Xml;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

using Fensavex.Framework.Core;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Loads an xml structure of a scene container with any nested elements.
    /// This class only loads Torque derived components
    /// </summary>
    public class ComponentNodeLoader : INodeLoader
    {
        #region INodeLoader Members

        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            UIContainer parent = parentObj as UIContainer;
            CodeBehindComponent newBehavior;

            if (null == parent)
                throw new InvalidParentException();

            if (null != node.ChildNodes)
            {
                for (int iChild = 0; iChild < node.ChildNodes.Count; iChild++)
                {
                    XmlNode childNode = node.ChildNodes[iChild];

                    if (childNode.NodeType == XmlNodeType.Comment)
                        continue;

                    // populate current component list
                    INodeLoader nodeLoader = XmlTagNodeLoaderContainer.GetTagMapping(childNode.Name);
                    if (null == nodeLoader)
                        throw new XmlTypeResolveException(childNode.Name);

                    // Child loaders are passed this node's parent object and context rather than
                    // the newly created component.
                    newBehavior = nodeLoader.LoadNode(parentObj, childNode, context) as CodeBehindComponent;
                    if (newBehavior == null)
                        throw new InvalidChildException();
                    parent.Components.AddComponent(newBehavior);
                }
            }

            // Returns null because the components are attached to the parent instead of being
            // handed back.
            return null;
        }
        #endregion
    }
}
