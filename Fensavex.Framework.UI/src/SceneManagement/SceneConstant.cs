using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Provides constants for the scene controller and scene manager.  The scene controller
    /// can only be used internally in the library through the scene provider behavior.
    /// </summary>
    public static class SceneConstant
    {
        /// <summary>
        /// Never assigned, so it keeps the default ulong value of zero.
        /// </summary>
        public static readonly ulong InvalidSceneHandle;
    }
}
