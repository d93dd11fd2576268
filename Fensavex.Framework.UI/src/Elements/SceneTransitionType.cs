/*
 * Names four transition phases: leaving or entering a scene, going forward or back.
 */
namespace Fensavex.Framework.UI.Elements
{
    public enum SceneTransitionType
    {
        TransFrom,
        TransTo,
        TransBackFrom,
        TransBackTo
    }
}
