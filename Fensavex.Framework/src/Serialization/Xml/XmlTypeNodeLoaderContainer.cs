/*
 * Static registry that maps property types to node loaders, consulted by GenericNodeLoader for
 * each child element.
 */
using System;
using System.Collections.Generic;

namespace Fensavex.Framework.Serialization.Xml
{
  public class XmlTypeNodeLoaderContainer
  {
    static XmlTypeNodeLoaderContainer()
    {
      _mappings = new Dictionary<Type, INodeLoader>();
      _enumLoader = new EnumPropertyLoader();
    }

    public static void AddTypeMapping(Type type, INodeLoader loader)
    {
      _mappings[type] = loader;
    }

    public static INodeLoader GetTypeMapping(Type type)
    {
      INodeLoader result = null;

      // Every enum type gets the one shared EnumPropertyLoader, so loaders registered for enum
      // types are never returned. Other types need an exact match, with no fallback to base types.
      if (type.IsEnum)
      {
        result = _enumLoader;
      }
      else
      {
        _mappings.TryGetValue(type, out result);
      }

      return result;
    }

    private static Dictionary<Type, INodeLoader> _mappings;
    private static EnumPropertyLoader _enumLoader;
  }
}
