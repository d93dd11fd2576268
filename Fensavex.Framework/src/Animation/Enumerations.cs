namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// Animation frame type
    /// </summary>
    public enum AnimationFrameType
    {
        None,               /// <summary>Keyframe is not inited </summary>
        Regular,            /// <summary>Keyframe with action for interpolation</summary>
        /// <summary>
        /// The target is given by the frame's GotoFrame number; reaching it restarts playback at
        /// that frame.
        /// </summary>
        Goto,               /// <summary>Keyframe used as GOTO command</summary>
        /// <summary>
        /// Ends playback and reports Finished with this frame's name.
        /// </summary>
        Stop,               /// <summary>Keyframe as end of animation</summary>
        /// <summary>
        /// Reports FrameTriggered; if it is the last frame, Finished follows in the same update.
        /// </summary>
        Trigger,            /// <summary>Keyframe used as notification with domain logic</summary>
        Normal = Regular,   /// <summary>Name of Regular used by the UI</summary>
        Hold = Stop,        /// <summary>Name of Stop used by the UI: playback holds on this frame</summary>
    }

    /// <summary>
    /// Animation state passed in callback
    /// </summary>
    public enum AnimationState
    {
        None,                           /// <summary>Unused state</summary>
        Finished,                       /// <summary>Animation reached end frame or gone "stop"</summary>
        FrameTriggered,                 /// <summary>Keyframe with trigger</summary>
        AnimDone = Finished,            /// <summary>Name of Finished used by the UI</summary>
        FinishedSuccessfuly = Finished, /// <summary>Name of Finished used by the UI</summary>
        AnimEvent = FrameTriggered,     /// <summary>Name of FrameTriggered used by the UI</summary>
    }
}
