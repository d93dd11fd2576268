/*
 * Loads a UIScene from a path and unloads one, reporting the outcome as a bool.
 */
using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.SceneManagement
{
    public interface ISceneLoader
    {
        UIScene LoadScene(string path);
        bool UnloadScene(UIScene scene);
    }
}
