using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;

namespace Fensavex.Game.Poker.UILogic
{
    /// <summary>
    /// Initializer of the UI assembly named by config (UIInitilizerType). The game's scenes are
    /// XML files, read with the XML type system that ComponentInitializer has already loaded, so
    /// nothing else is set up here.
    /// </summary>
    public class UIAssemblyInitializer : IAssemblyInitializer
    {
        public void Initialize()
        {
        }
    }

    /// <summary>
    /// Scene factory named by config (UISceneFactoryType): loads the scene file at the navigated
    /// path through the XML scene loader.
    /// </summary>
    public class XmlSceneFactory : ISceneFactory
    {
        private XmlSceneLoader _loader = new XmlSceneLoader();

        public UIScene CreateScene(string path)
        {
            return _loader.LoadScene(path);
        }
    }
}
