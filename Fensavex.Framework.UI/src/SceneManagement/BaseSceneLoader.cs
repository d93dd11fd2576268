using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using GarageGames.Torque.Util;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Support class for the various kinds of scene loaders.
    /// </summary>
    public abstract class BaseSceneLoader : ISceneLoader
    {
        /// <summary>
        /// The last unique ID handed out by PatchControlID
        /// </summary>
        private ulong _sceneUniqueID = SceneConstant.InvalidSceneHandle + 1;

        /// <summary>
        /// Loads the scene at the specified path
        /// </summary>
        /// <param name="path">path to UI scene file</param>
        /// <returns>UIControl containing scene</returns>
        public abstract UIScene LoadScene(string path);

        /// <summary>
        /// Unloads the scene
        /// </summary>
        /// <param name="scene"> the scene to unload</param>
        /// <returns>true if scene is unloaded</returns>
        public virtual bool UnloadScene(UIScene scene)
        {
            // A null scene, or one that does not implement IFensavexDisposable, is treated as
            // unloaded; this base version always returns true.
            if (scene != null)
            {
                IFensavexDisposable disposableScene = scene as IFensavexDisposable;
                if (disposableScene != null)
                {
                    disposableScene.FensavexDispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Patch an unique ID (mostly id that relates to a scene)
        /// </summary>
        /// <param name="parent">control to tag</param>
        protected void PatchControlID(UIContainer parent)
        {
            // Controls that are not IUnique get no ID but their children are still visited, so IDs
            // are numbered depth-first, parent before children.
            IUnique unique = parent as IUnique;
            if (unique != null)
            {
                // Pre-increment, so the first ID handed out is InvalidSceneHandle + 2 and the
                // invalid handle is never assigned until the counter wraps around.
                unique.UniqueID = ++_sceneUniqueID;
            }
            // loop through children recursively
            int childCount = parent.GetChildCount();
            for (int i = 0; i < childCount; ++i)
            {
                UIContainer child = parent.GetAt(i);
                PatchControlID(child);
            }
        }
    }
}
