using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;

namespace Fensavex.Game.Poker.UILogic
{
    /// <summary>
    /// Initializer of the UI assembly named by config (UIInitilizerType): registers the material
    /// that the scene files name, before any scene loads.
    /// </summary>
    public class UIAssemblyInitializer : IAssemblyInitializer
    {
        public const string TextMaterialName = "UITextMaterial";

        public void Initialize()
        {
            SimpleMaterial material = new SimpleMaterial("UITextEffect");
            material.Name = TextMaterialName;
            TorqueObjectDatabase.Instance.Register(material);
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
