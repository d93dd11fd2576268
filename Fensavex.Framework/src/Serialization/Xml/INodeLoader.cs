using System.Xml;

namespace Fensavex.Framework.Serialization.Xml
{
	/// <summary>
	/// Loads an XML node into the parent object.
	/// </summary>
	public interface INodeLoader
	{
		/// <summary>
		/// Load node, return the loaded object
		/// </summary>
		object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context);
	}
}
