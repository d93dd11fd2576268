/*
 * Distinguishes backward from forward scene navigation for scene handlers.
 */
namespace Fensavex.Framework.UI.Elements
{
    public enum NavigationType
    {
        NavigationBackward,
        NavigationForward
    }
}
