using System;
using System.Collections.Generic;

namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// A container storing reference to animation that has been cloned. The rule is: every animation
    /// consists of reference timeline and multiple instances, that cloned from the source. In that
    /// case we need to keep track on reference (thus dependent assets) to properly destroy main asset
    /// when there is no more dependency in game scene
    /// </summary>
    public class AnimationBankItem
    {
        /// <summary>
        /// Vector of animation/reference holders, should be destroyed together
        /// </summary>
        private class AnimationBankEntry
        {
            // animation holder, not null if it is actual animation, or not null if it's an instance
            public AnimationTimeline Animation;

            // reference timeline holder, always valid pointer to place where actual timeline is stored
            // (may be the same as keeper if it's original with some number of instances registered)
            public AnimationTimeline Reference;

            // ref counter for instances of animation (i.e. when it's valid pointer)
            public UInt32 DependentRefCount;
        }

        /// <summary>
        /// A map of animation name to animations
        /// </summary>
        private Dictionary<String, AnimationBankEntry> _animations;

        /// <summary>
        /// Ctor. Simple stuff
        /// </summary>
        public AnimationBankItem()
        {
            // Keyed by timeline name within one file.
            _animations = new Dictionary<string,AnimationBankEntry>();
        }

        /// <summary>
        /// Adds a reference to the animation
        /// </summary>
        /// <param name="timelineName">Timeline name</param>
        /// <param name="animation">If animation source is asset - this should not be null, otherwise - if asset - null</param>
        public void AddAnimationReference(String timelineName, AnimationTimeline animation)
        {
            /// so we have two cases: first, animation is actual asset, so source (pointer #1) should point to it, and
            /// reference (#2) should point to it too
            AnimationBankEntry entry = null;
            if (animation != null)
            {
                /// verify that timeline is not stored already
                if (_animations.TryGetValue(timelineName, out entry) == true)
                    throw new Exception("Attempt to duplicate timeline in the bank");

                entry = new AnimationBankEntry();
                entry.Animation = animation;
                entry.Reference = animation;
                entry.DependentRefCount = 0;

                _animations[timelineName] = entry;
            }
            else
            {
                // A reference to a name not yet registered is silently ignored.
                _animations.TryGetValue(timelineName, out entry);
                if (entry != null)
                {
                    // Counts clones made from the original, so it can be removed only once none
                    // remain.
                    ++entry.DependentRefCount;
                }
            }
        }

        /// <summary>
        /// Remove reference for timeline (and entry itself if this was already animation)
        /// </summary>
        /// <param name="timeline"></param>
        public void RemoveAnimationReference(AnimationTimeline timeline)
        {
            /// called when it's time for animation to be destroyed (when no more reference to it?)
            AnimationBankEntry entry = null;

            /// entry with animation only (animation is valid (i.e. not null), reference is NULL, and we have
            /// some number of multiple animations under refcounter
            foreach (KeyValuePair<String, AnimationBankEntry> item in _animations)
            {
                entry = item.Value;
                // Registration never sets Reference to null, so entries as created do not match
                // here and no counter is decremented.
                if (entry.Animation != null && entry.Reference == null && entry.DependentRefCount > 0)
                {
                    --entry.DependentRefCount;
                }
            }

            /// now remove entries with animation that was defined as child of parent, or with animation that had no children at all
            List<String> removeEntries = new List<String>(1);
            foreach (KeyValuePair<String, AnimationBankEntry> item in _animations)
            {
                AnimationBankEntry entryItem = item.Value;
                // Reference is always set at registration, so any entry holding this exact
                // timeline is removed whatever its count.
                if (entryItem.Animation == timeline && 
                    (entryItem.Reference != null || entryItem.DependentRefCount == 0))
                {
                    removeEntries.Add(item.Key);
                }
            }

            /// remove
            foreach (String itemKey in removeEntries)
            {
                _animations.Remove(itemKey);
            }
        }

        /// <summary>
        /// Retrieve animation from the bank
        /// </summary>
        /// <param name="timelineName">Timeline name</param>
        /// <returns>Animation</returns>
        public AnimationTimeline GetAnimation(String timelineName)
        {
            AnimationBankEntry entry = null;
            if (_animations.TryGetValue(timelineName, out entry))
            {
                // Returns the original timeline, which callers copy and do not play directly.
                return entry.Reference;
            }

            return null;
        }

        /// <summary>
        /// Return true if timeline is loaded
        /// </summary>
        /// <param name="timelineName"></param>
        /// <returns></returns>
        public bool IsLoaded(String timelineName)
        {
            return _animations.ContainsKey(timelineName);
        }
    }
}
