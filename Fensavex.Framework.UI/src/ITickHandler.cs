/*
 * Receives Update calls that carry the game time as a float.
 */
namespace Fensavex.Framework.UI
{
    public interface ITickHandler
    {
        void Update(float gameTime);
    }
}
