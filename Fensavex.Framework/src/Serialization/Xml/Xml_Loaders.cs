/*
 * Node loaders that turn the inner text of one XML element into a typed value. Each class has two
 * entry points. LoadNode converts the text and assigns it to the property of parentObj named after
 * the element, then returns parentObj so the caller keeps loading into the same object. ParseNode
 * returns the converted value without assigning it. The integer loaders use Convert's default
 * current-culture parsing, while the double and float loaders parse with the invariant culture.
 * StringListPropertyLoader has only LoadNode and builds a string array from the element's
 * children.
 */
using System;
using GarageGames.Torque.Core;
using System.Collections;
using Microsoft.Xna.Framework;
using System.Xml;
using System.Globalization;

namespace Fensavex.Framework.Serialization.Xml
{
    /// <summary>
    /// The element name must equal the property name. For example, &lt;Count&gt;42&lt;/Count&gt;
    /// sets Count to the Int64 value 42.
    /// </summary>
    public class LongPropertyLoader: INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            // Empty or non-numeric text throws FormatException, and values outside the Int64 range
            // throw OverflowException.
            Int64 val = Convert.ToInt64(node.InnerText);
            PropertyHelper.SetProperty(node.Name, val, parentObj);

            return parentObj;
        }

        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return Convert.ToInt64( node.InnerText );
        }

    }

    public class ULongPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            // Negative text such as "-1" throws OverflowException, because UInt64 has no negative
            // values.
            UInt64 val = Convert.ToUInt64(node.InnerText);
            PropertyHelper.SetProperty(node.Name, val, parentObj);
            
            return parentObj;
        }

        public object ParseNode(XmlNode node, NodeLoadingContext context)
        {
        	return Convert.ToUInt64( node.InnerText );
        }

    }

    public class StringPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            // The text is assigned exactly as it is, including any surrounding whitespace.
            PropertyHelper.SetProperty(node.Name, node.InnerText, parentObj);

            return parentObj;
        }

        public object ParseNode(XmlNode node, NodeLoadingContext context)
        {
        	return node.InnerText;
        }
    }
    
    public class DoublePropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            // With the invariant culture, "1.5" parses as one and a half whatever the machine's
            // locale is.
            double val = Convert.ToDouble( node.InnerText, CultureInfo.InvariantCulture );
            PropertyHelper.SetProperty(node.Name, val, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return Convert.ToDouble( node.InnerText, CultureInfo.InvariantCulture );
        }
    }

    public class FloatPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
        	// Parses the same way as the double loader, but narrows the result to float.
        	float val = Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture);
            PropertyHelper.SetProperty(node.Name, val, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return  Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture) ;
        }
    }

    public class Vector2PropertyLoader: INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            // The accepted text format is whatever VectorReadHelper parses; the loader only binds
            // the result.
            Microsoft.Xna.Framework.Vector2 vect = VectorReadHelper.CreateVector2FromString(node.InnerText);
            PropertyHelper.SetProperty(node.Name, vect, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return VectorReadHelper.CreateVector2FromString( node.InnerText );
        }
    }

    public class Vector3PropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
        {
            Microsoft.Xna.Framework.Vector3 vect = VectorReadHelper.CreateVector3FromString(node.InnerText);
            PropertyHelper.SetProperty(node.Name, vect, parentObj);

            return parentObj;
        }

        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return VectorReadHelper.CreateVector3FromString( node.InnerText );
        }

    }

    public class Vector4PropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context )
        {
            Microsoft.Xna.Framework.Vector4 vect = VectorReadHelper.CreateVector4FromString(node.InnerText);
            PropertyHelper.SetProperty(node.Name, vect, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return VectorReadHelper.CreateVector4FromString( node.InnerText );
        }
    }

    public class ColorPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context )
        {
            // The text format is whatever ColorReadHelper accepts.
            Color color = ColorReadHelper.CreateColorFromString(node.InnerText);
            PropertyHelper.SetProperty(node.Name, color, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return ColorReadHelper.CreateColorFromString( node.InnerText );
        }
    }

    /// <summary>
    /// The inner text names the enum member; EnumReadHelper resolves it to a boxed value, which is
    /// bound to the property of the same name.
    /// </summary>
    public class EnumPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context )
        {
            object enumVal = EnumReadHelper.GetEnumMemberValue(node.InnerText);
            PropertyHelper.SetProperty(node.Name, enumVal, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return EnumReadHelper.GetEnumMemberValue( node.InnerText );
        }
    }

    public class MaterialPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context )
        {
            // The inner text is an object name, not material data. Whatever object the Torque
            // object database finds under that name is bound as it is.
            object mat = TorqueObjectDatabase.Instance.FindObject(node.InnerText);
            PropertyHelper.SetProperty(node.Name, mat, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return TorqueObjectDatabase.Instance.FindObject(node.InnerText);
        }
    }

    public class EventIDPropertyLoader : INodeLoader, INodeParser
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context )
        {
            // The inner text is an event name, and the EventID registered under that name is
            // bound.
            object eventID = Event.EventIDCache.GetEventIDByName(node.InnerText);
            PropertyHelper.SetProperty(node.Name, eventID, parentObj);

            return parentObj;
        }
        
        public object ParseNode( XmlNode node, NodeLoadingContext context )
        {
        	return Event.EventIDCache.GetEventIDByName( node.InnerText );
        }
    }

    /// <summary>
    /// Has no ParseNode, so it can serve only as a loader.
    /// </summary>
    public class StringListPropertyLoader : INodeLoader
    {
        public object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context )
        {
            ArrayList strings = new ArrayList();
            // Comment children are skipped and every other child contributes its inner text,
            // whatever its element name. For example, <Names><s>a</s><!-- x --><s>b</s></Names>
            // yields ["a", "b"].
            if (null != node.ChildNodes)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    XmlNode strNode = node.ChildNodes[i];
                    if (XmlNodeType.Comment != strNode.NodeType)
                    {
                        strings.Add(strNode.InnerText);
                    }
                }
            }

            // ToArray with typeof(string) builds a typed string[] that needs the cast. An element
            // with no children binds an empty array, not null.
            BindStringList(parentObj, node, (string[])strings.ToArray(typeof(string)));

            return parentObj;
        }

        /// <summary>
        /// Subclasses can override this to bind the list another way; by default it sets the
        /// property named after the element.
        /// </summary>
        protected virtual void BindStringList(object parentObj, XmlNode node, string[] stringList)
        {
            PropertyHelper.SetProperty(node.Name, stringList, parentObj);
        }
    }
}
