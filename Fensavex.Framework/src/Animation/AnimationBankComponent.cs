using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Fensavex.Framework.Core;

namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// AnimationBankComponent component controls animation instances in memory. Since timelines come from assets,
    /// we need to keep track of them upon instances creation/deletion. So the rule is: load timeline -> clone it
    /// if needed, the main timeline track. Upon scene deletion take care about garbage collection from bank, so 
    /// timelines will be deleted or kept in memory (up to definition - LRU?)
    /// Before initializer call clones are not registered, so keep track also of resource creation/deletion.
    /// XML processor must trigger asset load EVERY time when it is requested - to provide garbage collection
    /// with freshly loaded assets. Unreferenced assets can be unloaded properly, referenced will sit as is
    /// </summary>
    public class AnimationBankComponent : GameComponent, IAnimationBank
    {
        /// <summary>
        /// Container for animation. Contains actual animations and table of multiple instances created from
        /// originated animation. Originator is registered as well, so all multiple instances are tracked in
        /// dependency. GC is performed manually by cumultative report
        /// </summary>
        private Dictionary<String, AnimationBankItem> _animationItems;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="game"></param>
        public AnimationBankComponent(Game game) : 
            base(game)
        {
            _animationItems = new Dictionary<String, AnimationBankItem>();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime">Timings</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Register new timeline to the bank
        /// </summary>
        /// <param name="fileName">Source file name</param>
        /// <param name="timelineName">Timeline name inside source file</param>
        /// <param name="animation">Null if timeline is clone of existing one (asset or another instance), holder of timeline itself if not</param>
        public void RegisterAnimation(String fileName, String timelineName, AnimationTimeline animation)
        {
            /// plain method became more complicated as far as in initial verion there was
            /// no tracking between instances, so we keeps track on them by calling listed methods
            /// and for proper tracks, that means that we need to store reference to the original
            /// in child

            /// first, find top level container (indexed by file name)
            AnimationBankItem bankItem = null;
            // Files are keyed by name, so the same timeline name in different files never
            // collides.
            if (_animationItems.TryGetValue(fileName, out bankItem) == false)
            {
                /// no file in bank yet, create container for it
                bankItem = new AnimationBankItem();
                _animationItems[fileName] = bankItem;
            }

            /// add reference for timeline, if needed (in any case NULL value will be
            /// pushed to reference counter
            bankItem.AddAnimationReference(timelineName, animation);
        }

        /// <summary>
        /// Clone registered timeline
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="timelineName">Timeline name</param>
        /// <returns>Cloned timeline</returns>
        public AnimationTimeline CloneTimeline(String fileName, String timelineName)
        {
            AnimationBankItem bankItem;
            if (_animationItems.TryGetValue(fileName, out bankItem) == false)
            {
                // Throws when the file was never registered; callers can check IsTimelineLoaded
                // first.
                throw new Exception();
            }

            AnimationTimeline parent = bankItem.GetAnimation(timelineName);
            if (parent == null)
            {
                throw new Exception();
            }

            /// register reference to parent
            RegisterAnimation(fileName, timelineName, parent);

            // The copy shares the parent's Frames array; call CloneKeyframes on it before changing
            // frame times or names.
            return new AnimationTimeline(parent);
        }

        /// <summary>
        /// Check if timeline is loaded
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="timelineName">Timeline name</param>
        /// <returns>True if timeline is loaded</returns>
        public bool IsTimelineLoaded(String fileName, String timelineName)
        {
            AnimationBankItem bankItem;
            if (_animationItems.TryGetValue(fileName, out bankItem) == false)
            {
                return false;
            }

            /// check if timeline exists in container
            return bankItem.IsLoaded(timelineName);
        }

        /// <summary>
        /// Unregister any loaded timeline from bank
        /// </summary>
        /// <param name="timeline">Actual timeline to delete</param>
        public void UnregisterAnimation(AnimationTimeline timeline)
        {
            // Walks every file because a timeline does not record which file it came from.
            foreach (KeyValuePair<String, AnimationBankItem> item in _animationItems)
            {
                item.Value.RemoveAnimationReference(timeline);
            }
        }
    }
}
