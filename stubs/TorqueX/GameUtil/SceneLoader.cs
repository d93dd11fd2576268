// Plain stand-in for the Torque X engine (not rebuilt): loader of Torque X engine scene files.
// Engine scenes (.txscene) are not written, so Load loads nothing; the project's own UI scenes
// are loaded by its XmlSceneLoader.

namespace GarageGames.Torque.GameUtil
{
    public class SceneLoader
    {
        /// <summary>
        /// Loads no engine scene.
        /// </summary>
        public void Load(string path)
        {
        }
    }
}
