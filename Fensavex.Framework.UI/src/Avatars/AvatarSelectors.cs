/*
 * Four IAvatarSelector implementations each hold an AvatarDescription plus the AppearFromTeleport
 * and LoopAnimations flags, which are fixed at construction. The three random selectors leave
 * Description null until Initialize builds it with XNA's AvatarDescription.CreateRandom, using any
 * body type, male or female. Each later Initialize call on them replaces it with a new random
 * avatar. KnownAvatarSelector takes its description in the constructor, so its Initialize has
 * nothing to do.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.UI.Avatars
{
    public class RandomAvatarSelector : IAvatarSelector
    {
        /// <summary>
        /// Null until Initialize runs, and returned as is by Description.
        /// </summary>
        private AvatarDescription _description;
        private bool _appearFromTeleport;
        private bool _loopAnimations;

        public AvatarDescription Description { get { return _description; } }
        public bool AppearFromTeleport { get { return _appearFromTeleport; } }
        public bool LoopAnimations { get { return _loopAnimations; } }

        /// <summary>
        /// Only stores the flags; the avatar is made later in Initialize, so Description reads null
        /// before that call.
        /// </summary>
        public RandomAvatarSelector(bool appearFromTeleport, bool loopAnimations)
        {
            _appearFromTeleport = appearFromTeleport;
            _loopAnimations = loopAnimations;
        }

        public void Initialize()
        {
            // Builds a new random avatar of any body type on each call, replacing the one made
            // before.
            _description = AvatarDescription.CreateRandom();
        }
    }

    public class RandomMaleAvatarSelector : IAvatarSelector
    {
        private AvatarDescription _description;
        private bool _appearFromTeleport;
        private bool _loopAnimations;

        public AvatarDescription Description { get { return _description; } }
        public bool AppearFromTeleport { get { return _appearFromTeleport; } }
        public bool LoopAnimations { get { return _loopAnimations; } }

        public RandomMaleAvatarSelector(bool appearFromTeleport, bool loopAnimations)
        {
            _appearFromTeleport = appearFromTeleport;
            _loopAnimations = loopAnimations;
        }

        public void Initialize()
        {
            // Restricts the random avatar to the male body type.
            _description = AvatarDescription.CreateRandom(AvatarBodyType.Male);
        }
    }

    public class RandomFemaleAvatarSelector : IAvatarSelector
    {
        private AvatarDescription _description;
        private bool _appearFromTeleport;
        private bool _loopAnimations;

        public AvatarDescription Description { get { return _description; } }
        public bool AppearFromTeleport { get { return _appearFromTeleport; } }
        public bool LoopAnimations { get { return _loopAnimations; } }
        
        public RandomFemaleAvatarSelector(bool appearFromTeleport, bool loopAnimations)
        {
            _appearFromTeleport = appearFromTeleport;
            _loopAnimations = loopAnimations;
        }

        public void Initialize()
        {
            // Same as the male selector but with the female body type.
            _description = AvatarDescription.CreateRandom(AvatarBodyType.Female);
        }
    }

    public class KnownAvatarSelector : IAvatarSelector
    {
        private AvatarDescription _description;
        private bool _appearFromTeleport;
        private bool _loopAnimations;

        /// <summary>
        /// The given description is kept as passed, null included, so Description returns it from
        /// the start.
        /// </summary>
        public KnownAvatarSelector(AvatarDescription description, bool appearFromTeleport, bool loopAnimations)
        {
            _appearFromTeleport = appearFromTeleport;
            _description = description;
            _loopAnimations = loopAnimations;
        }

        public AvatarDescription Description { get { return _description; } }
        public bool AppearFromTeleport { get { return _appearFromTeleport; } }
        public bool LoopAnimations { get { return _loopAnimations; } }

        /// <summary>
        /// Empty because the constructor has already set the description.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
