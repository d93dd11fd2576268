/*
 * Holds one SerializableTypeRegistrar and fills it from an XML list that pairs type names with
 * formatter type names. Each pair is resolved through TypeHelper, and the formatter is created by
 * reflection, initialized with the registrar and then registered for its type. The static
 * constructor creates a shared instance, exposed as Instance.
 */
using System;
using System.Xml;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Serialization
{
    public class TypeInfoStorage
    {

        #region Fields
        private static TypeInfoStorage _storage;
        private SerializableTypeRegistrar _typeRegistrar;
        #endregion
        
        static TypeInfoStorage()
        {
            _storage = new TypeInfoStorage();
        }

        public static TypeInfoStorage Instance
        {
            get { return _storage; }
        }

        /// <summary>
        /// The constructor is public, so storages with their own registrars can exist beside
        /// Instance.
        /// </summary>
        public TypeInfoStorage()
        {
            _typeRegistrar = new SerializableTypeRegistrar();
        }

        public SerializableTypeRegistrar TypeRegistrar
        {
            get { return _typeRegistrar; }
        }

        #region Methods
        public void LoadRegisteredTypes(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // Type elements are found at any depth, in document order.
            XmlNodeList typeList = doc.GetElementsByTagName("type");
            for (int i = 0; i < typeList.Count; i++)
            { 
                XmlAttribute nameAttr = typeList[i].Attributes["name"];
                XmlAttribute formatterAttr = typeList[i].Attributes["formatter"];

                // A type element missing either attribute stops loading with a plain Exception;
                // types registered before it stay registered.
                if ((nameAttr == null) || (formatterAttr == null))
                {
                    throw new Exception();
                }
                RegisterType(nameAttr.Value, formatterAttr.Value);
            }
        }
        #endregion

        private void RegisterType(string typeName, string formatterTypeName)
        {
            Type type = TypeHelper.GetPrivateType(typeName, true);
            Type formatterType = TypeHelper.GetPrivateType(formatterTypeName, true);

            // The formatter type needs a public parameterless constructor and must derive from
            // BaseFormatter; it receives the registrar before it is registered.
            BaseFormatter formatter = (BaseFormatter)Activator.CreateInstance(formatterType);
            formatter.Init(_typeRegistrar);

            _typeRegistrar.RegisterSerializableType(type, formatter);
        }
    }
}
