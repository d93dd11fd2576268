/*
 * Looks up fonts by name, and separately loads font settings from an XML string.
 */
namespace Fensavex.Framework.UI.SceneManagement
{
    public interface IUIContentHolderService
    {
        object GetFont(string FontName);
    }

    public interface IUIFontHolderSettings
    {
        void Load(string xml);
    }
}
