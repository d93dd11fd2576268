/*
 * Turns an XML document into an array of EventID values, one for each <event> element, in document
 * order. For each element it uses reflection to read the static field named by the element's id
 * attribute. Any failure throws, including when there are no events, an element has no id, or the
 * field holds null.
 */
using System;
using System.Xml;
using System.Reflection;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Event
{
    public class EventListLoader
    {    
        public EventID[] LoadList(string xmlData)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, external DTDs and entities referenced by the XML are not
            // fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);

            XmlNodeList nodes = doc.GetElementsByTagName(_Event);
            int count = nodes.Count;
            if (count == 0) {
                throw new Exception();
            }

            EventID[] idList = new EventID[count];
            for (int i = 0; i < count; i++) {
                XmlNode node = nodes[i];
                XmlAttribute id = node.Attributes[_ID];
                idList[i] = null;
                if (id != null) {
                    string memberFullName = id.Value;
                    string typeName = null;
                    string fieldName = null;
                    // The id value is split into a type name and a field name, and if either part
                    // comes back null the whole list is rejected.
                    TypeHelper.ParseMemberName(memberFullName, out typeName, out fieldName);
                    if (typeName == null || fieldName == null) {
                        throw new Exception();
                    }
                    Type ownerType = TypeHelper.GetPrivateType(typeName, true);
                    FieldInfo field = ownerType.GetField(fieldName); 
                    idList[i] = (EventID)field.GetValue(null);
                }

                if (idList[i] == null) {
                    throw new Exception();
                }
            }

            return idList;
        }

        private static string _Event = "event";
        private static string _ID = "id";
    }
}
