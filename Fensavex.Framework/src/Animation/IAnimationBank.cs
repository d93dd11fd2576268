namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// Called when animation state changes (frame triggered or animation finished)
    /// </summary>
    /// <param name="context">User defined context</param>
    /// <param name="state">New animation state</param>
    /// <param name="frameName">Name of the frame causing the change</param>
    public delegate void AnimationStateChangedDelegate(object context, AnimationState state, string frameName);

    /// <summary>
    /// Bank keeping track of loaded timelines and their instances
    /// </summary>
    public interface IAnimationBank
    {
        /// <summary>
        /// Register new timeline to the bank
        /// </summary>
        void RegisterAnimation(string fileName, string timelineName, AnimationTimeline animation);

        /// <summary>
        /// Clone registered timeline
        /// </summary>
        AnimationTimeline CloneTimeline(string fileName, string timelineName);

        /// <summary>
        /// Check if timeline is loaded
        /// </summary>
        bool IsTimelineLoaded(string fileName, string timelineName);

        /// <summary>
        /// Unregister any loaded timeline from bank
        /// </summary>
        void UnregisterAnimation(AnimationTimeline timeline);
    }
}
