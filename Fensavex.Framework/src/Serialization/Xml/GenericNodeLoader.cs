/*
 * Builds an object from an XML element by reflection and fills its properties from child elements.
 * The object's type comes from a type attribute or, failing that, from the tag-to-type mapping in
 * XmlTypeMappingContainer. Each child goes to a loader chosen by the matching property's type or
 * by the child's tag name. That loader receives the new object as parent and must set the property
 * itself, since nothing here assigns it.
 */
using System;
using System.Xml;
using System.Reflection;

namespace Fensavex.Framework.Serialization.Xml
{
  public class GenericNodeLoader : INodeLoader
  {
    #region Semi-constants
    private static readonly string _Type = "type";
    #endregion

    #region Public members
    public virtual object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
    {
      object currentObj = null;
      Type nodeType = null;

      // A comment node produces no object, and null is returned.
      if (XmlNodeType.Comment != node.NodeType)
      {
        if (node.Attributes[_Type] != null)
        {
          nodeType = Core.TypeHelper.GetPrivateType(node.Attributes[_Type].Value, true);
          currentObj = Activator.CreateInstance(nodeType);
        }
        else
        {
          nodeType = XmlTypeMappingContainer.GetTypeMapping(node.Name);

          if (nodeType != null)
          {
            currentObj = Activator.CreateInstance(nodeType);
          }
          else
          {
            throw new XmlTypeResolveException(node.Name);
          }
        }

        if ((node.ChildNodes != null) && (currentObj != null))
        {
          for (int i = 0; i < node.ChildNodes.Count; i++)
          {
            XmlNode currentNode = node.ChildNodes[i];

            if (XmlNodeType.Comment != currentNode.NodeType)
            {
              PropertyInfo propInfo = nodeType.GetProperty(currentNode.Name);

              if (propInfo != null)
              {
                INodeLoader loader = null;
                // A type attribute on the child overrides the declared property type when the
                // loader is picked, so a derived type can get its own loader.
                Type propertyType = ((currentNode.Attributes != null) && (currentNode.Attributes[_Type] != null))
                  ? Core.TypeHelper.GetPrivateType(currentNode.Attributes[_Type].Value, true)
                  : propInfo.PropertyType;

                loader = XmlTypeNodeLoaderContainer.GetTypeMapping(propertyType);

                if (loader == null)
                {
                  LoadTagViaTagMapping(currentObj, currentNode, context);
                }
                else
                {
                  loader.LoadNode(currentObj, currentNode, context);
                }
              }
              else
              {
                LoadTagViaTagMapping(currentObj, currentNode, context);
              }
            }
          }
        }
      }

      return currentObj;
    }

    private void LoadTagViaTagMapping(object parent, XmlNode currentNode, NodeLoadingContext context)
    {
      INodeLoader tagLoader = XmlTagNodeLoaderContainer.GetTagMapping(currentNode.Name);

      if (tagLoader == null)
      {
        // A child that matches neither a property loader nor a tag loader stops the whole load
        // with this exception.
        throw new XmlTypeResolveException(currentNode.Name);
      }

      tagLoader.LoadNode(parent, currentNode, context);
    }
    #endregion
  }
}
