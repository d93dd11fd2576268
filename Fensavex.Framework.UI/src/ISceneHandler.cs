/*
 * Hooks a scene into navigation away from it or toward it, given the direction and, when leaving,
 * whether it stays visible.
 */
using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI
{
    public interface ISceneHandler
    {
        bool OnNavigateFrom(UIScene targetScene, bool stayVisible, NavigationType navType);
        bool OnNavigateTo(UIScene targetScene, NavigationType navType);
    }
}
