using System.Xml;

namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Builds a person from its XML node.
	/// </summary>
	public interface IPersonXmlHelper
	{
		PersonInfo ParsePersonNode(XmlNode node);
	}
}
