using System;
using System.Collections;
using System.Xml;
using Fensavex.Framework.Serialization.Xml;

namespace Fensavex.Framework.Animation
{
    /// <summary>Загрузчик параметров кадра анимации.</summary>
    public class XmlParamsLoader : INodeLoader
    {
        #region INodeLoader Members
        
        /// <summary>Загрузчик параметров объекта из XML узла.</summary>
        /// <param name="parent">Контекст родителя для загрузчика, который может быть использован.</param>
        /// <param name="node">Xml узел, который используется при загрузки.</param>
        /// <returns>Возвращает родительский объект.</returns>
        public object LoadNode(object parent, XmlNode node, NodeLoadingContext context)
        {
            // Check has node child nodes.
            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                // Params can only be loaded into a KeyFrame; checked only when there are children.
                KeyFrame keyFrame = parent as KeyFrame;
                if (keyFrame == null)
                {
                    throw new InvalidParentException();
                }

                // Every child other than a comment must have a registered tag loader; an unknown
                // tag throws XmlTypeResolveException.
                ArrayList paramAttrs = new ArrayList();
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    // Get child node.
                    XmlNode paramNode = node.ChildNodes[i];

                    // Skip comments.
                    if (XmlNodeType.Comment == paramNode.NodeType)
                        continue;
                    
                    // Get node loader.
                    INodeLoader nodeLoader = XmlTagNodeLoaderContainer.GetTagMapping(paramNode.Name);
                    if(nodeLoader == null)
                    {
                        throw new XmlTypeResolveException(paramNode.Name);
                    }
                    
                    // Load node.
                    object paramNodeResult = nodeLoader.LoadNode(parent, paramNode, context);
                    
                    // Add loaded param.
                    paramAttrs.Add(paramNodeResult);
                }
                
                // Convert list to array.
                AnimationParam[] animationParams = ((AnimationParam[])paramAttrs.ToArray(typeof(AnimationParam)));
                
                // Assign frame params.
                keyFrame.Params = animationParams;
            }
            
            // With no children the key frame's Params is left unchanged.
            return parent;
        }
        #endregion
    }
}
