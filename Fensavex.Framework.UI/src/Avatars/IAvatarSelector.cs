using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.UI.Avatars
{
    /// <summary>
    /// Supplies which avatar to show and how its animations start and repeat.
    /// </summary>
    public interface IAvatarSelector
    {
        #region IAvatarSelector Members

        /// <summary>
        /// The appearance of the avatar to render.
        /// </summary>
        AvatarDescription Description
        {
            get;
        }

        bool AppearFromTeleport
        {
            get;
        }

        bool LoopAnimations
        {
            get;
        }
        /// <summary>
        /// Defines what to do when initializing in the avatar selector
        /// </summary>
        void Initialize();
        #endregion
    }

}
