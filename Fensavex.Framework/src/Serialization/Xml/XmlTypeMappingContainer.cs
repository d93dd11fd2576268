/*
 * Static registry that maps XML tag names to the types GenericNodeLoader creates for elements
 * without a type attribute. A repeated tag replaces the earlier type, and unknown tags give null.
 */
using System;
using System.Collections.Generic;

namespace Fensavex.Framework.Serialization.Xml
{
  public class XmlTypeMappingContainer
  {
    static XmlTypeMappingContainer()
    {
      _mappings = new Dictionary<string, Type>();
    }

    public static void AddTypeMapping(string tagName, Type type)
    {
      _mappings[tagName] = type;
    }

    public static Type GetTypeMapping(string tagName)
    {
      Type result = null;

      _mappings.TryGetValue(tagName, out result);
      return result;
    }

    private static Dictionary<string, Type> _mappings;
  }
}
