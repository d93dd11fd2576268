using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Fensavex.Framework.UI.Avatars
{
  /// <summary>
  /// Factory for construction instace of <see cref="IAvatarRender"/>
  /// </summary>
  public static class AvatarRenderFactory
  {
    /// <summary>
    /// Constructs instance of <see cref="IAvatarRender"/>
    /// </summary>
    /// <returns><see cref="IAvatarRender"/></returns>
    public static IAvatarRender GetAvatarRender()
    {
      // Always returns the Xbox renderer; the PC renderer is not chosen here.
      return new XboxAvatarRender();
    }
  }
}
