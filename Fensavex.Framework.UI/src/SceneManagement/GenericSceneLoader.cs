using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Class for loading scenes
    /// For loading required scenes this class creates empty scene with identifying script path name
    /// Script path name will be loaded by <see cref="SceneScriptLoader"/>
    /// </summary>
    public class GenericSceneLoader : ISceneLoader
    {
        /// <summary>
        /// Unique scene ID counter
        /// </summary>
        static private ulong _sceneUniqueID = 0;

        #region ISceneLoader Members

        /// <summary>
        /// Loads empty scene whose control ID holds the related script path name
        /// </summary>
        /// <param name="path">Name of the script for keeping data</param>
        /// <returns>Instance of loaded empty scene</returns>
        public UIScene LoadScene(string path)
        {
            // Each call hands out the next value of the static counter, so every loaded scene gets
            // a distinct unique ID; the counter is not thread-safe and is never reset.
            UIScene scene = new UIScene();
            scene.Enabled = true;
            scene.Focused = false;
            scene.UnfocusedInput = true;
            // The control ID holds the script path so a later loader can find which script fills
            // this empty scene.
            scene.ControlID = path;
            // The scene starts enabled but hidden and unfocused, while UnfocusedInput lets it
            // still take input before it gains focus.
            scene.Visible = false;
            ((IUnique)scene).UniqueID = _sceneUniqueID++;

            return scene;
        }

        /// <summary>
        /// Unload scene
        /// </summary>
        /// <param name="scene">Scene instance that should be unloaded</param>
        /// <returns>True if unload is successful. False otherwise.</returns>
        public bool UnloadScene(UIScene scene)
        {
            // A null scene is skipped, and the result is always true, even when nothing was
            // disposed.
            if (scene != null)
            {
                scene.FensavexDispose();
            }

            return true;
        }

        #endregion
    }
}
