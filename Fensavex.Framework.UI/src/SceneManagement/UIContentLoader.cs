/*
 * Reads font descriptions from an XML string and loads fonts by render type. Load visits every
 * Fonts element and turns each Font child into a UIFontDescription built from its FontName,
 * FontPath, FontType and IsDefault children. The last description flagged as default is kept for
 * DefaultFont, so that property has a value only after Load has run. LoadFont is separate from
 * parsing and asks FontLoaderFactory for a loader that matches the type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Fensavex.Framework.Core;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI.Text;

namespace Fensavex.Framework.UI.SceneManagement
{
    public class UIContentLoader
    {
        /// <summary>
        /// Stays null until a loaded font is flagged as default, and a later Load that finds no
        /// default keeps the earlier value.
        /// </summary>
        private UIFontDescription _defaultFont;

        private static readonly string _Fonts = "Fonts";
        private static readonly string _Font = "Font";
        private static readonly string _FontPath = "FontPath";
        private static readonly string _FontName = "FontName";
        private static readonly string _FontType = "FontType";
        private static readonly string _IsDefault = "IsDefault";

        public UIContentLoader()
        {
            _defaultFont = null;
        }

        /// <summary>
        /// Loads fonts from xml document and returns a list of UIFontDescriptions.
        /// </summary>
        public List<UIFontDescription> Load(string xml)
        {
            List<UIFontDescription> fonts = new List<UIFontDescription>();
            
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external entities or DTDs that the XML
            // refers to.
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xml);
            // GetElementsByTagName searches the whole document, so Fonts elements at any depth are
            // read, in document order.
            XmlNodeList fontsNode = xDoc.GetElementsByTagName(_Fonts);

            for (int i = 0; i < fontsNode.Count; i++)
            {
                LoadFontDescriptions(fontsNode[i], fonts);
            }

            return fonts;
        }

        /// <summary>
        /// Opens the the Font node and loads all the fonts and adds them to list.
        /// </summary>
        private void LoadFontDescriptions(XmlNode rootNode, List<UIFontDescription> list)
        {
            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                XmlNode child = rootNode.ChildNodes[i];

                // Only direct children named Font count, so other nodes, including comments and
                // text, are skipped.
                if(child.Name == _Font)
                {
                    UIFontDescription desc = LoadFontDescription(child);
                    list.Add(desc);
                    if (desc.IsDefault)
                    {
                        _defaultFont = desc;
                    }
                }
            }
        }

        /// <summary>
        /// Loads font information into a font description.
        /// </summary>
        private UIFontDescription LoadFontDescription(XmlNode node)
        {
            string fontName = GetChildTagValue(_FontName, node);
            string fontPath = GetChildTagValue(_FontPath, node);
            TextRenderType fontType = GetFontType(GetChildTagValue(_FontType, node));
            // IsDefault must be present as True or False in any case, because an absent tag gives
            // an empty string, which Convert.ToBoolean rejects with a FormatException.
            bool isDefault = Convert.ToBoolean(GetChildTagValue(_IsDefault, node));

            return new UIFontDescription(fontName, fontPath, fontType, isDefault);
        }

        /// <summary>
        /// Gets the value from inside a xml tag.
        /// </summary>
        private string GetChildTagValue(string childTagName, XmlNode rootNode)
        {
            XmlNode node = XmlHelper.FindChildByTagName(childTagName, rootNode);

            if (node == null)
            {
                // A missing tag becomes an empty string rather than null, so callers never get
                // null from here.
                return string.Empty;
            }
            else
            {
                return node.InnerText;
            }
        }

        /// <summary>
        /// Converts the xml string font type to an enum.
        /// </summary>
        private TextRenderType GetFontType(string stringType)
        {
            return (TextRenderType)EnumReadHelper.GetEnumMemberValue(stringType);
        }

        /// <summary>
        /// Loads specific font based on font type.
        /// </summary>
        public object LoadFont(TextRenderType fontType, string fontPath)
        {
            IFontLoader loader = FontLoaderFactory.GetFontLoader(fontType);

            return loader.LoadFont(fontPath);
        }

        #region Properties

        public UIFontDescription DefaultFont
        {
            get { return _defaultFont; }
        }
        #endregion
    }
}
