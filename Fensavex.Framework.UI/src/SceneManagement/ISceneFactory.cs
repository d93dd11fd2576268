/*
 * Builds a UIScene from a path.
 */
using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.SceneManagement
{
    public interface ISceneFactory
    {
        UIScene CreateScene(string path);
    }
}
