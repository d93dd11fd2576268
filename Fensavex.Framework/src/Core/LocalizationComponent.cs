/*
 * Holds localized text as an ordered list of named packages. Each package is a dictionary from
 * string IDs to text, parsed from XML elements named "string" that carry an id attribute.
 * AddPackage parses the XML and appends the package. Every lookup walks the packages in the order
 * they were added and returns the first match, so an earlier package wins over later ones for the
 * same ID. The replacement overloads fetch the text first and then apply plain substring
 * replacements in argument order. Locale is only stored; no lookup here reads it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    public class LocalizationComponent : GameComponent, ILocalizationService
    {
        /// <summary>
        /// Pairs a package name with its parsed strings; the name is the package's identity.
        /// </summary>
        private class LocalizationPackageEntry
        {
            string _name = null;
            Dictionary<string, string> _localizedStrings = null;

            public LocalizationPackageEntry(string name, Dictionary<string, string> localizedStrings)
            {
                _name = name;
                _localizedStrings = localizedStrings;
            }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public Dictionary<string, string> LocalizedStrings
            {
                get { return _localizedStrings; }
                set { _localizedStrings = value; }
            }

            /// <summary>
            /// Entries with the same name compare equal, and GetHashCode hashes that same name so
            /// the two stay consistent.
            /// </summary>
            public override bool Equals(object obj)
            {
                LocalizationPackageEntry entry = (LocalizationPackageEntry)obj;
                return Name == entry.Name;
            }

            public override int GetHashCode()
            {
                return _name.GetHashCode();
            }
        }

        private string _localeName = null;
        /// <summary>
        /// Holds LocalizationPackageEntry objects in lookup order. Nothing stops two entries from
        /// sharing a name.
        /// </summary>
        private System.Collections.ArrayList _packages = new System.Collections.ArrayList();

        public LocalizationComponent(Game game) : base(game)
        {
        }

        /// <summary>
        /// Every element named "string" at any depth is read, and elements without an id attribute
        /// are skipped. A repeated id makes Dictionary.Add throw, so AddPackage then adds nothing.
        /// </summary>
        private Dictionary<string, string> ReadXml(string xmlFileContent)
        {
            Dictionary<string, string> localizedStrings = new Dictionary<string,string>();

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the XML loader does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlFileContent);

            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("string");
            foreach(XmlNode node in nodeList)
            {
                XmlAttribute idAttr = node.Attributes["id"];
                if(idAttr != null)
                {
                    // InnerText joins the text of all child nodes, so markup inside the element is
                    // flattened to its text.
                    localizedStrings.Add(idAttr.Value, node.InnerText);
                }
            }

            return localizedStrings;
        }

        #region Override

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #endregion

        #region ILocalizationService Member

        public void AddPackage(string name, string xml)
        {
            Dictionary<string, string> localizedStrings = ReadXml(xml);
            LocalizationPackageEntry entry = new LocalizationPackageEntry(name, localizedStrings);

            // Appended last, so this package's IDs lose to any package already added that holds
            // the same IDs.
            _packages.Add(entry);
        }

        public void RemovePackage(string name)
        {
            for(int i = 0; i < _packages.Count; ++i)
            {
                LocalizationPackageEntry entry = (LocalizationPackageEntry)_packages[i];
                if(entry.Name == name)
                {
                    // Stops after the first match, so only the earliest package with this name is
                    // removed.
                    _packages.RemoveAt(i);
                    return;
                }
            }
        }

        public void ClearPackages()
        {
            _packages.Clear();
        }

        public string GetStringByID(string stringID)
        {
            for(int i = 0; i < _packages.Count; ++i)
            {
                LocalizationPackageEntry entry = (LocalizationPackageEntry)_packages[i];
                // Example: if package "base" was added before "extra" and both define "title", the
                // text from "base" is returned.
                if(entry.LocalizedStrings.ContainsKey(stringID))
                {
                    return entry.LocalizedStrings[stringID];
                }
            }

            // Returns null when no package holds the ID, and also when there are no packages.
            return null;
        }

        public string GetStringByID(string stringID, string replaceKey0, string replaceValue0)
        {
            string str = GetStringByID(stringID);
            if(str != null)
            {
                // Replaces every occurrence. For example, "Hello {0}" with key "{0}" and value
                // "Player" gives "Hello Player".
                str = str.Replace(replaceKey0, replaceValue0);
            }

            return str;
        }

        public string GetStringByID(string stringID, string replaceKey0, string replaceValue0, string replaceKey1, string replaceValue1)
        {
            string str = GetStringByID(stringID);
            if(str != null)
            {
                str = str.Replace(replaceKey0, replaceValue0);
                // Runs on the result of the first replacement. With key0 "{a}" → "{b}" and key1
                // "{b}" → "x", the text "{a}" ends as "x".
                str = str.Replace(replaceKey1, replaceValue1);
            }

            return str;
        }

        public string GetStringByID(string stringID, string[] replaceKeys, string[] replaceValues)
        {
            string str = GetStringByID(stringID);
            if(str != null)
            {
                // The loop length comes from replaceKeys, so replaceValues needs at least as many
                // items, paired by index.
                for(int i = 0; i < replaceKeys.Length; ++i)
                {
                    str = str.Replace(replaceKeys[i], replaceValues[i]);
                }
            }

            return str;
        }

        public string Locale
        {
            get { return _localeName; }
            set { _localeName = value; }
        }

        #endregion
    }
}
