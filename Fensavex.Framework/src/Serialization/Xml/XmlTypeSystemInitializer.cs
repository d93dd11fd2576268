/*
 * Reads the XML mapping tables from a data path and registers three kinds of mapping: tag names to
 * types, tag names to node loaders, and types to node loaders. Type names are resolved with
 * TypeHelper.GetPrivateType, which throws on a name it cannot find. Each loader is created once
 * with its parameterless constructor and registered as that single instance.
 */
using System;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Serialization.Xml
{
    public class XmlTypeSystemInitializer
    {
        private static readonly string _TagNameToTypeMapping = "xmltypemapping";
        private static readonly string _TagNameToLoaderMapping = "tagnodemapping";
        private static readonly string _TypeNameToLoaderMapping = "typenodemapping";

        public static void Initialize(string dataPath)
        {
            XmlMappingLoader loader = new XmlMappingLoader();
            loader.LoadMappings(dataPath);
            // The three sections are registered in this order. Each section must be present: a
            // null result throws ArgumentNullException, and a later section is not reached.
            LoadTagNameToTypeMappings(loader.GetMappings(_TagNameToTypeMapping));
            LoadTagNameToLoaderMappings(loader.GetMappings(_TagNameToLoaderMapping));
            LoadTypeNameToLoaderMappings(loader.GetMappings(_TypeNameToLoaderMapping));
        }

        private static void LoadTagNameToTypeMappings(XmlMappingItem[] mappings)
        {
            if(mappings == null)
                throw new ArgumentNullException("mappings");

            for(int i = 0; i < mappings.Length; ++i)
            {
                Type type = TypeHelper.GetPrivateType(mappings[i].Value, true);
                XmlTypeMappingContainer.AddTypeMapping(mappings[i].Key, type);
            }
        }

        private static void LoadTagNameToLoaderMappings(XmlMappingItem[] mappings)
        {
            if(mappings == null)
                throw new ArgumentNullException("mappings");

            for(int i = 0; i < mappings.Length; ++i)
            {
                Type type = TypeHelper.GetPrivateType(mappings[i].Value, true);
                // The mapped type must implement INodeLoader, or the cast throws
                // InvalidCastException.
                INodeLoader loader = (INodeLoader)Activator.CreateInstance(type);
                XmlTagNodeLoaderContainer.AddTagMapping(mappings[i].Key, loader);
            }
        }

        private static void LoadTypeNameToLoaderMappings(XmlMappingItem[] mappings)
        {
            if(mappings == null)
                throw new ArgumentNullException("mappings");

            for(int i = 0; i < mappings.Length; ++i)
            {
                // Unlike the other two tables, the key here is a type name, resolved like the
                // value.
                Type key_type = TypeHelper.GetPrivateType(mappings[i].Key, true);
                Type value_type = TypeHelper.GetPrivateType(mappings[i].Value, true);

                INodeLoader loader = (INodeLoader)Activator.CreateInstance(value_type);
                XmlTypeNodeLoaderContainer.AddTypeMapping(key_type, loader);
            }
        }
    }
}
