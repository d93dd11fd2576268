using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.SceneManagement
{
    public class CodeSceneLoader : BaseSceneLoader
    {
        private ISceneFactory _sceneFactory;

        /// <summary>
        /// Constructor with user provided SceneFactory
        /// </summary>
        /// <param name="sceneFactory">ISceneFactory to be used</param>
        public CodeSceneLoader(ISceneFactory sceneFactory)
        {
            _sceneFactory = sceneFactory;
        }

        /// <summary>
        /// Creates a UIControl from the specified resource path
        /// </summary>
        /// <param name="path">root relative project resource path with extension</param>
        /// <returns>scene control</returns>
        public override UIScene LoadScene(string path)
        {
            // The lock keeps two concurrent loads from interleaving their increments of the shared
            // unique ID counter.
            lock (this)
            {
                // A factory that returns null for an unknown path yields null here with no IDs
                // patched.
                UIScene scene = _sceneFactory.CreateScene(path);
                if (scene != null)
                {
                    // the sceneUniqueID will eventually wrap around, but that is ok
                    PatchControlID(scene);
                }
                return scene;
            }
        }
    }
}
