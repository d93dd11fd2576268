/*
 * Parses an XML string into achievement descriptions. Load reads every element named Achievements
 * anywhere in the document, and each direct child named Achievement becomes one
 * AchievementDescription, in document order. Each field is the inner text of a child element,
 * fetched through GetChildTagValue, and ActualSize is parsed into a Vector2. Malformed XML, a
 * non-numeric ID or a bad size string throws, so one bad entry stops the whole load.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Xna.Framework;

using Fensavex.Framework.Core;


namespace Fensavex.Framework.Achievements {
    public class AchievementsLoader {
        public static List<AchievementDescription> Load(string xml) {
            List<AchievementDescription> list = new List<AchievementDescription>(16);

            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);

            // GetElementsByTagName searches the whole document, so Achievements elements at any
            // depth all feed into the one list.
            XmlNodeList nodeList = document.GetElementsByTagName(_Achievements);
            for (int i = 0; i < nodeList.Count; i++) {
                LoadAchievements(nodeList[i], list);
            }

            return list;
        }

        private static void LoadAchievements(XmlNode rootNode, List<AchievementDescription> list) {
            for (int i = 0; i < rootNode.ChildNodes.Count; i++) {
                XmlNode node = rootNode.ChildNodes[i];
                if (_Achievement == node.Name) {
                    list.Add(LoadAchievementDescription(node));
                }
            }
        }

        private static AchievementDescription LoadAchievementDescription(XmlNode node) {
            // A missing ID tag yields an empty string, which Convert.ToUInt32 rejects with a
            // FormatException.
            uint achievementID = Convert.ToUInt32(GetChildTagValue(_AchievementID, node));
            string iconPath = GetChildTagValue(_IconPath, node);
            string shortDescription = GetChildTagValue(_ShortDescription, node);
            string fullDescription = GetChildTagValue(_FullDescription, node);
            string materialName = GetChildTagValue(_MaterialName, node);

            Vector2 actualSize = CreateVector2FromString(GetChildTagValue(_ActualSize, node));
            return new AchievementDescription(achievementID, iconPath, shortDescription, fullDescription, materialName, actualSize);
        }

        private static string GetChildTagValue(string childTagName, XmlNode rootNode) {
            XmlNode child = XmlHelper.FindChildByTagName(childTagName, rootNode);
            if (child == null) {
                // Absent tags read as empty strings, so the text fields are never null.
                return string.Empty;
            }

            return child.InnerText;
            
        }

        private static Vector2 CreateVector2FromString(string str) {
            string[] tokens = str.Split(' ');

            // The string must split on single spaces into exactly two parts: "64 32" gives (64,
            // 32), but "64  32" or a missing tag throws.
            if (tokens.Length != 2) {
                throw new ArgumentException();
            }

            // Invariant culture means "0.5" always parses with a dot as the decimal separator,
            // whatever the current locale.
            return new Vector2(Convert.ToSingle(tokens[0], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[1], CultureInfo.InvariantCulture));
        }

        static readonly string _Achievements = "Achievements";
        static readonly string _Achievement = "Achievement";

        static readonly string _AchievementID = "ID";
        static readonly string _IconPath = "Icon";
        static readonly string _ShortDescription = "ShortDescription";
        static readonly string _FullDescription = "FullDescription";
        static readonly string _MaterialName = "MaterialName";
        static readonly string _ActualSize = "ActualSize";
    }
}
