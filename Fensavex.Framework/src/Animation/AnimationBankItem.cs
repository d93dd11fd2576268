using System.Collections.Generic;
namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// Reference counted collection of animations.
    /// </summary>
    public class AnimationBankItem
    {
        #region PUBLIC_INNER_RECORDS

        /// <summary>
        /// Reference bucket of a timeline.
        /// </summary>
        public class TimelineBucket
        {
            #region METHODS

            /// <summary>
            /// Construct a new empty bank.
            /// </summary>
            public TimelineBucket(AnimationTimeline timeline, string name)
            {
                // The count starts at 0; AddAnimationReference raises it to 1 right after creating
                // the bucket.
                _timeline = timeline;
                _refCount = 0;
                _name = name;
            }

            #endregion

            #region PROPERTIES

            /// <summary>
            /// Name of this animation
            /// </summary>
            public string Name
            {
                get { return _name; }
            }

            /// <summary>
            /// Animation timeline.
            /// </summary>
            public AnimationTimeline Timeline
            {
                get { return _timeline; }
            }

            /// <summary>
            /// Reference count inside the animation bank item.
            /// </summary>
            public int RefCount
            {
                get { return _refCount; }
                set { _refCount = value; }
            }

            #endregion

            #region FIELDS

            /// <summary>
            /// Animation timeline.
            /// </summary>
            private AnimationTimeline _timeline;

            /// <summary>
            /// Reference count.
            /// </summary>
            private int _refCount;

            /// <summary>
            /// Animation name.
            /// </summary>
            private string _name;

            #endregion
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Construct a new empty bank.
        /// </summary>
        public AnimationBankItem()
        {
            // Two indexes of the same buckets, one by name and one by timeline; both must be
            // updated together.
            _animations = new Dictionary<string, TimelineBucket>();
            _animationByTimeline = new Dictionary<AnimationTimeline, TimelineBucket>();
        }

        /// <summary>
        /// Add a new reference to an animation.
        /// </summary>
        /// <param name="name">Animation name to add.</param>
        /// <param name="animation">Animation timeline to add.</param>
        public void AddAnimationReference(string name, AnimationTimeline animation)
        {
            // Each name maps to one bucket. A second add under an existing name only raises the
            // count; the animation passed then is ignored and not indexed by timeline.
            TimelineBucket bucket = null;

            // No bucket found for this animation, create a new one.
            if (!_animations.TryGetValue(name, out bucket))
            {
                // Create new bucket.
                bucket = new TimelineBucket(animation, name);

                // Add to bucket to bucket dictionary.
                _animations[name] = bucket;

                // Add to the quick lookup dictionary.
                _animationByTimeline[animation] = bucket;
            }

            // Increase the refcount of the animation.
            bucket.RefCount += 1;
        }

        /// <summary>
        /// GetAnimation from bank.
        /// </summary>
        /// <param name="name">Animation name.</param>
        /// <returns>AnimationTimeline timeline.</returns>
        public AnimationTimeline GetAnimation(string name)
        {
            TimelineBucket bucket = null;
            _animations.TryGetValue(name, out bucket);
            // An unknown name leaves bucket null, so this throws NullReferenceException; check
            // IsLoaded first.
            return bucket.Timeline;
        }

        /// <summary>
        /// Check if animation loaded into bank.
        /// </summary>
        /// <param name="name">Animation name.</param>
        /// <returns>State.</returns>
        public bool IsLoaded(string name)
        {
            TimelineBucket bucket = null;
            _animations.TryGetValue(name, out bucket);
            // True while at least one reference is held, since buckets are removed at zero.
            return !(bucket == null);
        }

        /// <summary>
        /// Remove a reference to an animation.
        /// </summary>
        /// <param name="timeline">Animation to remove.</param>
        public void RemoveAnimationReference(AnimationTimeline timeline)
        {
            // Removal is by timeline, not name; a timeline never added is ignored.
            TimelineBucket bucket = null;

            // Animation timeline has a reference in this collection.
            if (_animationByTimeline.TryGetValue(timeline, out bucket))
            {
                // Decrease refcount.
                bucket.RefCount -= 1;

                // No more impact to the animation remove it.
                if (bucket.RefCount <= 0)
                {
                    // Both indexes are cleared at zero so a later add under the same name starts a
                    // fresh bucket with count 1.
                    _animations.Remove(bucket.Name);
                    _animationByTimeline.Remove(timeline);
                }
            }
        }

        #endregion

        #region FIELDS

        /// <summary>
        /// Animation buckets.
        /// </summary>
        private Dictionary<string, TimelineBucket> _animations = null;

        /// <summary>
        /// Animation quick-lookup.
        /// </summary>
        private Dictionary<AnimationTimeline, TimelineBucket> _animationByTimeline = null;
        #endregion
    }
}
