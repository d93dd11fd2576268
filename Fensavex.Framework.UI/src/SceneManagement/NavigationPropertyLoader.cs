/*
 * Collects navigation entries from scene XML. Each node handled here is recorded as a triple of
 * parent control, node name and inner text, and all entries go into one list shared through the
 * loading context under SceneLoadingContextProperties.NavigationData.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI.Base;
using System.Xml;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// <para>Loader for parsing scene's navigation data</para>
    /// <para>Navigation data is stored within NodeLoadingContext using SceneLoadingContextProperties.NavigationData key</para>
    /// <remarks>
    /// Consider using SceneLoadingContextProperties class to store and access loader's related properties
    /// </remarks>
    /// </summary>
    public class NavigationPropertyLoader : INodeLoader
    {
        /// <summary>
        /// The shared list is fetched or created before the parent check. A node whose parent is
        /// not a UIControl therefore still leaves the list in the context before
        /// InvalidParentException is thrown. Null is returned in place of a loaded object.
        /// </summary>
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            List<NavigationLoadItem> loadItems = GetNavigationLoadItems(context);
            UIControl control = parentObj as UIControl;
            if (control == null)
            {
                throw new InvalidParentException();
            }

            NavigationLoadItem loadItem = new NavigationLoadItem(control, node.Name, node.InnerText);
            loadItems.Add(loadItem);
            return null;
        }

        /// <summary>
        /// A null entry under the key is treated as absent and replaced with a new list stored back
        /// in the context, so later nodes append to the same list. An entry of another type makes
        /// the cast throw.
        /// </summary>
        private List<NavigationLoadItem> GetNavigationLoadItems(NodeLoadingContext context)
        {
            List<NavigationLoadItem> navLoadItems = (List<NavigationLoadItem>)context[SceneLoadingContextProperties.NavigationData];
            if (navLoadItems == null)
            {
                navLoadItems = new List<NavigationLoadItem>();
                context[SceneLoadingContextProperties.NavigationData] = navLoadItems;
            }
            return navLoadItems;
        }
    }
}
