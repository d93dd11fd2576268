/*
 * Reads key-value mapping groups from XML files into a dictionary keyed by group name. Every
 * element named mappings anywhere in the document is scanned, and each of its children is a group
 * named by its tag. Each mapping child of a group yields one XmlMappingItem from its first key and
 * value children. Several files can be loaded into the same instance, and GetMappings returns a
 * group's items or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Serialization.Xml
{
  #region Defines a base exception of xml mapping loader
  public class XmlMappingLoadException : Exception
  {
    #region Constructor
    public XmlMappingLoadException()
      : base()
    {
    }
    #endregion
  }
  #endregion

  #region Defines a structure that holds key-value correspodence
  public class XmlMappingItem
  {
    #region Constructor
    public XmlMappingItem(string key, string val)
    {
      _key = key;
      _value = val;
    }
    #endregion

    #region Public accessors
    public string Key
    {
      get { return _key; }
    }

    public string Value
    {
      get { return _value; }
    }
    #endregion

    #region Fields
    private string _key;
    private string _value;
    #endregion
  }
  #endregion

  #region  Defines a loader class that loads mappings from XML file
  public class XmlMappingLoader
  {
    #region Semi-constants
    private static readonly string _Mappings = "mappings";
    private static readonly string _Mapping = "mapping";
    private static readonly string _Key = "key";
    private static readonly string _Value = "value";
    #endregion

    #region Constructors
    public XmlMappingLoader()
    {
      _mappings = new Dictionary<string, XmlMappingItem[]>();
    }
    #endregion

    #region Public members
    public void LoadMappings(string path)
    {
      IFileService fileService =
        (IFileService)GameServiceHelper.GetService(typeof(IFileService));

      string xmlText = fileService.ReadAsString(path);

      // A missing or empty file is skipped without error.
      if (xmlText != null && 0 != xmlText.Length)
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlText);

        // now load root mappings node
        XmlNodeList mappingsList = xmlDoc.GetElementsByTagName(_Mappings);

        if (mappingsList.Count > 0)
        {
          for (int i = 0; i < mappingsList.Count; i++)
          {
            ProcessRootMappingNode(mappingsList[i]);
          }
        }
      }
    }

    public XmlMappingItem[] GetMappings(string key)
    {
      XmlMappingItem[] items = null;
      // An unknown key leaves items null, so callers must check for null.
      _mappings.TryGetValue(key, out items);

      return items;
    }
    #endregion

    #region Private members
    protected void ProcessRootMappingNode(XmlNode node)
    {
      for (int i = 0; i < node.ChildNodes.Count; i++)
      {
        LoadMappings(node.ChildNodes[i]);
      }
    }

    /// <summary>
    /// Children other than mapping elements, such as comments, are skipped.
    /// </summary>
    protected void LoadMappings(XmlNode node)
    {
      ArrayList mappingItems = new ArrayList();

      for (int i = 0; i < node.ChildNodes.Count; i++)
      {
        XmlNode mappingNode = node.ChildNodes[i];

        if (_Mapping == mappingNode.Name)
        {
          XmlNode keyNode = FindFirstChild(_Key, mappingNode);
          XmlNode valNode = FindFirstChild(_Value, mappingNode);

          if (null == keyNode || null == valNode)
          {
            throw new XmlMappingLoadException();
          }

          // InnerXml keeps any markup and escapes inside key and value as raw XML text rather than
          // decoded text.
          XmlMappingItem item = new XmlMappingItem(keyNode.InnerXml, valNode.InnerXml);
          mappingItems.Add(item);
        }
      }

      // Groups with no mapping entries are not stored, and Add throws ArgumentException when a
      // group name was already loaded, even from another file. For example, a sounds group holding
      // one mapping with key a and value b is stored as sounds mapped to one item, a to b.
      if (mappingItems.Count > 0)
      {
        XmlMappingItem[] mappings = (XmlMappingItem[])mappingItems.ToArray(typeof(XmlMappingItem));
        _mappings.Add(node.Name, mappings);
      }
    }

    protected XmlNode FindFirstChild(string childName, XmlNode parent)
    {
      XmlNode firstChild = null;

      for (int i = 0; i < parent.ChildNodes.Count; i++)
      {
        // Only the first child with the name counts; later duplicates are ignored.
        if (childName == parent.ChildNodes[i].Name)
        {
          firstChild = parent.ChildNodes[i];
          break;
        }
      }

      return firstChild;
    }
    #endregion

    protected Dictionary<string, XmlMappingItem[]> _mappings;
  }
  #endregion
}
