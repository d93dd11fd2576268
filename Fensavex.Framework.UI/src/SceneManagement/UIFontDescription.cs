/*
 * Holds one font entry: its name, the path it is loaded from, the text render type that draws it
 * and whether it is the default. The constructor sets all four, and they are read-only after that.
 */
using Fensavex.Framework.UI.Text;

namespace Fensavex.Framework.UI.SceneManagement 
{
    public class UIFontDescription
    {
        #region Data Memebers

        private string _fontName;
        private string _fontPath;
        private TextRenderType _fontType;
        private bool _isDefault;

        #endregion
        #region Attributes
        public string FontName { get { return _fontName; } }
        public string FontPath { get { return _fontPath; } }
        public TextRenderType FontType { get { return _fontType; } }
        public bool IsDefault { get { return _isDefault; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Values are stored as given, with no check for null or empty names.
        /// </summary>
        public UIFontDescription(string fontName, string fontPath, TextRenderType fontType, bool isDefault)
        {
            _fontName = fontName;
            _fontPath = fontPath;
            _fontType = fontType;
            _isDefault = isDefault;
        }

        #endregion
    }
}
