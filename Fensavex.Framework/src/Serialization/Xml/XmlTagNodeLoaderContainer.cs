/*
 * Static registry that maps XML tag names to node loaders, used by GenericNodeLoader when no
 * property-type loader applies. Registering a tag again replaces its loader, and unknown tags give
 * null.
 */
using System.Collections.Generic;

namespace Fensavex.Framework.Serialization.Xml
{
  public class XmlTagNodeLoaderContainer
  {
    static XmlTagNodeLoaderContainer()
    {
      _mappings = new Dictionary<string, INodeLoader>();
    }

    public static void AddTagMapping(string tagName, INodeLoader loader)
    {
      _mappings[tagName] = loader;
    }

    public static INodeLoader GetTagMapping(string tagName)
    {
      INodeLoader result = null;

      _mappings.TryGetValue(tagName, out result);
      return result;
    }

    private static Dictionary<string, INodeLoader> _mappings;
  }
}
