using System.Xml;

namespace Fensavex.Framework.Serialization.Xml
{
	/// <summary>
	/// Parses an XML node into a value.
	/// </summary>
	public interface INodeParser
	{
		/// <summary>
		/// Return the value the node holds
		/// </summary>
		object ParseNode(XmlNode node, NodeLoadingContext context);
	}
}
