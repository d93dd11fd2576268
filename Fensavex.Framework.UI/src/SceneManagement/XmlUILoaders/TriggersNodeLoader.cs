/*
 * Builds a trigger context from each non-comment child node with the base node loader, stores them
 * in node order as the parent control's Triggers, and returns that same array.
 */
using System.Collections.Generic;
using System.Xml;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.SceneManagement.XmlUILoaders
{
    /// <summary>
    /// Node loader for trigger node
    /// </summary>
    public class TriggersNodeLoader : GenericNodeLoader
    {
        #region INodeLoader Members

        public override object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            // Get parent object
            UIControl control = parentObj as UIControl;
            var triggerList = new List<TriggerEventContext>();

            // Process child xml nodes and create triggers
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode child = node.ChildNodes[i];
                if (XmlNodeType.Comment != child.NodeType)
                {
                    // The as cast yields null when the base loader returns something other than a
                    // TriggerEventContext, and that value is still added.
                    var trigger = base.LoadNode(parentObj, child, context) as TriggerEventContext;
                    triggerList.Add(trigger);
                }
            }

            var triggerArray = triggerList.ToArray();
            // Replaces the control's trigger array as a whole.
            control.Triggers = triggerArray;
            return triggerArray;
        }

        #endregion INodeLoader Members

    }
}
