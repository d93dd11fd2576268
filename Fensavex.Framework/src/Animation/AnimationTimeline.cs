using System;

using Microsoft.Xna.Framework;

using Fensavex.Framework.Core;

namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// Animation timeline.
    /// </summary>
    public class AnimationTimeline : IPropertyProvider
    {
        public KeyFrame[] Frames;
        public float FramesPerSecond;
        private RunningAnimationContext _runningAnimation;
        /// <summary>
        /// Identity used by Equals and GetHashCode; copies made with the copy constructor share it
        /// with their parent.
        /// </summary>
        private int _hashCode;
        private bool _startFrameEvaluated;
        /// <summary>
        /// Incremented without synchronisation, so timelines must be created on one thread for the
        /// ids to stay distinct.
        /// </summary>
        private static int HashCodeSequence;

        /// <summary>
        /// Set only by CloneKeyframes, to mark that Frames is a private array.
        /// </summary>
        public bool KeyframesCloned;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AnimationTimeline()
        {
            FramesPerSecond = 0.0f;
            Frames = null;
            _runningAnimation = null;
            _hashCode = HashCodeSequence++;
            _startFrameEvaluated = false;
            KeyframesCloned = false;
        }

        /// <summary>
        /// Animation timeline constructor
        /// </summary>
        public AnimationTimeline(KeyFrame[] frames, float framesPerSecond)
        {
            Frames = frames;
            FramesPerSecond = framesPerSecond;
            _runningAnimation = null;
            _hashCode = HashCodeSequence++;
            _startFrameEvaluated = false;
            KeyframesCloned = false;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="parent"></param>
        public AnimationTimeline(AnimationTimeline parent)
        {
            Frames = parent.Frames;
            FramesPerSecond = parent.FramesPerSecond;
            _runningAnimation = null;
            // The copy shares both the identity and the Frames array with its parent, so it
            // compares equal to the parent.
            _hashCode = parent._hashCode;
            _startFrameEvaluated = false;
            KeyframesCloned = false;
        }

        /// <summary>
        /// Return hash code unique to this object, so we can distinguish
        /// between unrelated timeline
        /// </summary>
        public override int GetHashCode()
        {
            // Equal timelines, such as a parent and its copies, share this code, consistent with
            // Equals.
            return _hashCode;
        }

        /// <summary>
        /// Overridden. Compare all object members
        /// </summary>
        public override bool Equals(object obj) 
        {
            // convert
            AnimationTimeline timeline = obj as AnimationTimeline;
            if (timeline == null)
                return false;

            /// compare parameters
            return timeline._hashCode == _hashCode;
        }

        /// <summary>
        /// For safe usage of parenting concept, we need to clone an entire time line, because when
        /// we start an animation we are going to modify time values and to flush them into
        /// written file is not viable solution. So we cloning only time line and parameters defined
        /// upon timeline, since all other values are not going to be used
        /// </summary>
        public void CloneKeyframes()
        {
            if (Frames != null)
            {
                // Makes new KeyFrame objects but keeps the same Params array, so parameter values
                // stay shared with the source.
                KeyFrame[] framesCopy = new KeyFrame[Frames.Length];
                for (int i = 0; i < framesCopy.Length; i++)
                {
                    KeyFrame frame = new KeyFrame();
                    KeyFrame copyFrame = Frames[i];

                    frame.FrameNumber = copyFrame.FrameNumber;
                    frame.FrameType = copyFrame.FrameType;
                    frame.GotoFrame = copyFrame.GotoFrame;
                    frame.Name = copyFrame.Name;
                    frame.Params = copyFrame.Params;
                    frame.Time = copyFrame.Time;

                    framesCopy[i] = frame;
                }

                Frames = framesCopy;

                KeyframesCloned = true;
            }
        }

        /// <summary>
        /// Update the animation state based on current time
        /// </summary>
        /// <param name="time">Time in seconds from animation start</param>
        /// <returns>Sampled parameters</returns>
        public AnimationParam[] Update(float time)
        {
            int startFrame, endFrame;

            // Beyond the end frame's time, sampling is held at that frame's value.
            float clampedTime = time;

            AnimationParam[] samples = null;

            /// find active frames
            if (_runningAnimation != null &&
                FindActiveKeyframes(time, _runningAnimation.LastPlayedFrame, out startFrame, out endFrame))
            {
                /// sample
                if (Frames[startFrame].Params != null)
                {
                    /// create animation parameter array only when needed
                    if (_runningAnimation.AnimParams == null ||
                        _runningAnimation.AnimParams.Length != Frames[startFrame].Params.Length)
                    {
                        // Reallocated only when the param count changes between frames; otherwise
                        // the same array is reused and returned, so callers that keep it see it
                        // change.
                        _runningAnimation.AnimParams = new AnimationParam[Frames[startFrame].Params.Length];
                    }

                    /// clamp time value to the bounds (remember we are always
                    /// pushing play look forward (time + 1) so we need clamping
                    /// to the bounds of animation
                    clampedTime = (time >= _runningAnimation.FrameTimes[endFrame]) ?
                        _runningAnimation.FrameTimes[endFrame] : time;

                    for (int paramIndex = 0; paramIndex < _runningAnimation.AnimParams.Length; paramIndex++)
                    {
                        object param = null;

                        // On a Stop, Goto or last frame, start equals end and the value is taken
                        // as is without interpolation.
                        if (startFrame != endFrame)
                        {
                            /// interpolate only if end frame defines the parameter too
                            bool endFramePresent = (paramIndex < Frames[endFrame].Params.Length);
                            if (endFramePresent == true)
                            {
                                IValueInterpolator interpolator = InterpolatorRegistry.GetInterpolator(
                                    Frames[startFrame].Params[paramIndex].ParameterValue.GetType(),
                                    Frames[startFrame].Params[paramIndex].InterpolationType
                                    );

                                param = interpolator.Sample(
                                    _runningAnimation.FrameTimes[startFrame],
                                    _runningAnimation.FrameTimes[endFrame],
                                    clampedTime,
                                    Frames[startFrame].Params[paramIndex].ParameterValue,
                                    Frames[endFrame].Params[paramIndex].ParameterValue
                                    );
                            }
                            else
                            {
                                param = Frames[startFrame].Params[paramIndex].ParameterValue;
                            }
                        }
                        else
                        {
                            param = Frames[endFrame].Params[paramIndex].ParameterValue;
                        }

                        _runningAnimation.AnimParams[paramIndex] = new AnimationParam(
                            Frames[startFrame].Params[paramIndex].ParameterName,
                            param,
                            Frames[startFrame].Params[paramIndex].InterpolationType
                            );

                        // Samples are returned only when the start frame has at least one param.
                        samples = _runningAnimation.AnimParams;
                    }

                }

                /// Property animation and/or evaluate keyframes
                if (EvalKeyframe(time, startFrame, endFrame) == false)
                {
                    /// take care of untriggering frames
                    if (_runningAnimation.FrameTimes[endFrame] <= clampedTime)
                        _runningAnimation.LastPlayedFrame = endFrame;
                }
            }

            /// we need to return AnimationParams (only if we are before animation end)
            return samples;
        }

        /// <summary>
        /// Trigger animation playing with frame name
        /// </summary>
        /// <param name="startTime">Time to consider playing should be started in terms of game time uis SIMULATING SLOMO</param>
        /// <param name="frameStart">Initial frame</param>
        /// <param name="finishedCallback">Callback called upon reaching stop frame or agregation of keyframe</param>
        /// <param name="callbackContext">Context used with callback (some user-defined data)</param>
        public void PlayAnimation(float startTime, String frameStart, AnimationStateChangedDelegate finishedCallback, Object callbackContext)
        {
            int startFrame = FindFrameIndex(frameStart);
            // Unknown names, and a null Frames array through FindFrameIndex returning -1, report
            // Finished at once with an empty frame name instead of playing.
            if (startFrame >= 0 && startFrame < Frames.Length)
            {
                _startFrameEvaluated = false;
                PlayAnimation(startTime, startFrame, finishedCallback, callbackContext);
            }
            else
            {
                if (finishedCallback != null)
                {
                    _startFrameEvaluated = false;
                    finishedCallback(callbackContext, AnimationState.Finished, String.Empty);
                }
            }
        }

        /// <summary>
        /// Trigger animation playing with frame index
        /// </summary>
        /// <param name="startTime">Time to consider playing should be started in terms of game time uis SIMULATING SLOMO</param>
        /// <param name="frameIndex">Initial frame index</param>
        /// <param name="finishedCallback">Callback called upon reaching stop frame or agregation of keyframe</param>
        /// <param name="callbackContext">Context used with callback (some user-defined data)</param>
        public void PlayAnimation(float startTime, int frameIndex, AnimationStateChangedDelegate finishedCallback, Object callbackContext)
        {
            _startFrameEvaluated = false;

            // Throws NullReferenceException rather than this if Frames is null.
            if (frameIndex < 0 || frameIndex >= Frames.Length)
                throw new ArgumentOutOfRangeException("frameIndex");

            /// allowed time per frame, which is 1.0/N where N is number per second.
            /// time sequence of this timeline can be reveresed (i.e. may go backward in time)
            float timePerFrame = (1.0f / FramesPerSecond);

            int startFrameNumber = Frames[frameIndex].FrameNumber;

            /// avoid overloading method with global variable modifications, so we are assigning value
            /// explicitly (calling member function every time)
            _runningAnimation = new RunningAnimationContext(frameIndex, finishedCallback, callbackContext, Frames.Length);

            /// the job of play animation is to setup evaluation structure. Here we are building
            /// time values for all keyframes based on FPS. We are caching time into running context
            /// Sadly enough (cannot cache time inside keyframe) we are considering not game time but some
            /// artificial -slomo time - e.g. what we need. If app pausing for some reason, we don't need to
            /// increment animation state until this state is restored
            for (int i = frameIndex; i < Frames.Length; i++)
            {
                // Example: 30 fps, start frame number 10, start time 5.0 s: frame number 40 gets
                // 5.0 + (1/30)*30 = 6.0 s. Frames before frameIndex keep time 0.
                _runningAnimation.FrameTimes[i] = startTime + (timePerFrame * (Frames[i].FrameNumber - startFrameNumber));
            }
        }

        /// <summary>
        /// Reverse search for frame of number
        /// </summary>
        /// <param name="frameNumber">Frame number</param>
        /// <returns>Frame index or -1 if frame is not found</returns>
        public int FindFrameIndexByNearestFrameNumber(int frameNumber)
        {
            /// return -1 if Frames is null
            if (Frames != null)
            {
                FindFrameByNearestNumberCondition condition = new FindFrameByNearestNumberCondition(frameNumber);
                // Frames ascend, so the last frame whose number is at most frameNumber is the
                // nearest one.
                return Array.FindLastIndex(Frames, condition.Predicate);
            }

            return -1;
        }

        /// <summary>
        /// Jumps to the end of animation. That is if animation is running we will jump to animation end frame. 
        ///  The animation will stop skipping all events till the end of animation.  
        /// </summary>
        /// <returns><pre>true</pre> if the jump has occurred; or <pre>false</pre> if the jump is unnecessary or
        /// animation is not running</returns>
        public bool FastForwardToEnd()
        {
            bool jumpOccurred = _runningAnimation != null && Frames != null;
            if (jumpOccurred)
            {
                bool[] gotoTargets = new bool[Frames.Length];
                // Walks forward from the current frame, following Goto frames, to find the frame
                // the animation would stop on.
                int lastPlayedFrame = _runningAnimation.LastPlayedFrame;              
                while (true)
                {
                    if (lastPlayedFrame >= Frames.Length)
                    {
                        /// passed the last frame, play from the last one
                        IGameTimeService endGameTimeService = GameServices<IGameTimeService>.GetService();
                        lastPlayedFrame = Frames.Length - 1;
                        PlayAnimation(endGameTimeService.GetCurrentGameTimeFloat(), lastPlayedFrame, _runningAnimation.StateCallback, _runningAnimation.StateCallbackContext);
                        break;
                    }

                    if (Frames[lastPlayedFrame].FrameType == AnimationFrameType.Goto)
                    {
                        lastPlayedFrame = FindFrameIndex(Frames[lastPlayedFrame].GotoFrame);
                        // A missing target, or any Goto target seen a second time, which means the
                        // jumps form a loop with no Stop, ends the walk without restarting playback.
                        if (lastPlayedFrame < 0 || gotoTargets[lastPlayedFrame])
                        {
                            break;
                        }

                        gotoTargets[lastPlayedFrame] = true;
                    }
                    // Restarts playback at the Stop frame at the current game time, so the next
                    // Update reports Finished at once.
                    if (Frames[lastPlayedFrame].FrameType == AnimationFrameType.Stop)
                    {
                        IGameTimeService gameTimeService = GameServices<IGameTimeService>.GetService();
                        PlayAnimation(gameTimeService.GetCurrentGameTimeFloat(), lastPlayedFrame, _runningAnimation.StateCallback, _runningAnimation.StateCallbackContext);
                        break;
                    }

                    // A Goto reached through a Goto is followed on the next pass.
                    if (Frames[lastPlayedFrame].FrameType == AnimationFrameType.Goto)
                        continue;

                    // Other frames are skipped, so their trigger callbacks never fire during a
                    // fast forward.
                    lastPlayedFrame++;
                }
            }
            return jumpOccurred;
        }

        /// <summary>
        /// Return frame index by name
        /// </summary>
        /// <param name="frameName">Frame name</param>
        /// <returns>Frame index or -1 if frame is not found</returns>
        private int FindFrameIndex(String frameName)
        {
            /// return -1 if Frames is null
            if (Frames != null)
            {
                FindFrameByNameCondition condition = new FindFrameByNameCondition(frameName);
                // Returns the first match, so a duplicated frame name resolves to its earliest
                // frame.
                return ArrayHelper.FindIndex(Frames, condition.Predicate);
            }

            return -1;
        }

        /// <summary>
        /// Return frame index by number
        /// </summary>
        /// <param name="frameNumber">Frame number</param>
        /// <returns>Frame index or -1 if frame is not found</returns>
        private int FindFrameIndex(int frameNumber)
        {
            /// return -1 if Frames is null
            if (Frames != null)
            {
                FindFrameByNumberCondition condition = new FindFrameByNumberCondition(frameNumber);
                return ArrayHelper.FindIndex(Frames, condition.Predicate);
            }

            return -1;
        }

        /// <summary>
        /// Find active keyframes for specific time
        /// </summary>
        /// <param name="time">Current time</param>
        /// <param name="lastPlayedKeyframe">Last played keyframe</param>
        /// <param name="startFrame">Start frame (out parameter)</param>
        /// <param name="endFrame">End frame (out parameter)</param>
        /// <returns>False if animation null or not running or no keyframes for specific time</returns>
        private bool FindActiveKeyframes(float time, int lastPlayedKeyframe, out int startFrame, out int endFrame)
        {
            startFrame = lastPlayedKeyframe;
            // The last frame, Stop and Goto have no outgoing segment, so the pair collapses to
            // that frame alone.
            if (startFrame >= Frames.Length - 1 ||
                Frames[startFrame].FrameType == AnimationFrameType.Stop ||
                Frames[startFrame].FrameType == AnimationFrameType.Goto)
            {
                endFrame = startFrame;                
            }
            else
            {
                endFrame = startFrame + 1;
            }

            return startFrame >= 0 && endFrame >= 0;
        }

        /// <summary>
        /// Evaluate keyframe
        /// </summary>
        /// <param name="currentTime">Current time</param>
        /// <param name="startFrame">Start frame</param>
        /// <param name="endFrame">End frame</param>
        /// <returns>True if animation finished</returns>
        private bool EvalKeyframe(float currentTime, int startFrame, int endFrame)
        {
            bool stopAnimation = false;
            // The start frame of each PlayAnimation call is evaluated once, so a Trigger or Goto
            // placed on it still fires.
            bool evaluateStart = !_startFrameEvaluated && currentTime >= _runningAnimation.FrameTimes[startFrame];
            if (currentTime >= _runningAnimation.FrameTimes[endFrame] || evaluateStart)
            {
                /// update state variable
                _startFrameEvaluated = true;

                int evaluatedFrame = evaluateStart ? startFrame : endFrame;
                if (AnimationFrameType.Goto == Frames[evaluatedFrame].FrameType)
                {
                    // A missing Goto target gives -1, which makes PlayAnimation throw
                    // ArgumentOutOfRangeException.
                    int gotoFrame = FindFrameIndex(Frames[evaluatedFrame].GotoFrame);
                    // Replaces the running context, so LastPlayedFrame is advanced on neither the
                    // old nor the new one, also when the Goto is the start frame.
                    PlayAnimation(currentTime, gotoFrame, _runningAnimation.StateCallback, _runningAnimation.StateCallbackContext);

                    evaluateStart = false;
                    stopAnimation = true;
                }
                else if (AnimationFrameType.Trigger == Frames[evaluatedFrame].FrameType)
                {
                    /// trigger callback if we are not at animation end (i.e. aggregation of
                    /// last keyframe
                    if (_runningAnimation.StateCallback != null)
                    {
                        _runningAnimation.StateCallback(
                            _runningAnimation.StateCallbackContext,
                            AnimationState.FrameTriggered,
                            Frames[evaluatedFrame].Name);
                    }

                    /// all properties are sampled, now check to trigger end of animation
                    if (evaluatedFrame == Frames.Length - 1)
                    {
                        // The last frame ends the animation in this same update, as a Stop does.
                        evaluateStart = false;
                        stopAnimation = OnAnimationFinished(currentTime, evaluatedFrame);
                    }
                }
                else if (AnimationFrameType.Stop == Frames[evaluatedFrame].FrameType || startFrame == endFrame)
                {
                    /// stop animation, and call finished callback
                    evaluateStart = false;
                    stopAnimation = OnAnimationFinished(currentTime, endFrame);
                }
            }

            // Each branch that ends or replaces the running animation clears evaluateStart, so a
            // stop is reported and Update does not touch LastPlayedFrame.
            return stopAnimation && !evaluateStart;
        }
        
        /// <summary>
        /// Called upon animation finished
        /// </summary>
        /// <param name="time">Playing time (and time on finished callback call)</param>
        /// <param name="finishedFrame">Finished frame index</param>
        /// <returns>True if animation terminates with call of callback</returns>
        private bool OnAnimationFinished(float time, int finishedFrame)
        {
            AnimationStateChangedDelegate callback = _runningAnimation.StateCallback;
            Object callbackContext = _runningAnimation.StateCallbackContext;

            /// flush running animation before invokation, so the callback may start a
            /// new one (user loop sequences)
            _runningAnimation = null;

            if (callback != null)
            {
                callback(
                    callbackContext,
                    AnimationState.Finished,
                    Frames[finishedFrame].Name);
            }

            return true;
        }
        
        /// <summary>
        /// Set the value of a property
        /// </summary>
        /// <param name="propName">The name of the property</param>
        /// <param name="propValue">The value to set it to</param>
        public void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "Frames":
                    // Replaces the array without resetting any running animation, whose frame
                    // times were sized for the old frame count.
                    Frames = (KeyFrame[])propValue;
                    break;
                case "FramesPerSecond":
                    FramesPerSecond = (float)propValue;
                    break;
                default:
                    // Only these two names are supported; any other name throws.
                    throw new System.InvalidOperationException();
            }
        }
        
        /// <summary>
        /// Gets the value of a property
        /// </summary>
        /// <param name="propName">The name of the property</param>
        /// <returns>The value of the property</returns>
        public object GetProperty(string propName)
        {
            switch (propName)
            {
                case "Frames":
                    return Frames;
                case "FramesPerSecond":
                    return FramesPerSecond;
                default:
                    throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Class keeping members of animation. Cannot defined new members outside there, since serializer uses
        /// pure reflection routing.
        /// </summary>
        private class RunningAnimationContext
        {
            private int _startFrameIndex;
            private int _lastPlayedFrameIndex;
            private AnimationStateChangedDelegate _callback;
            private Object _callbackContext;
            private float [] _frameTimes;
            public AnimationParam [] AnimParams;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="startFrameIndex">Start frame index for this running animation</param>
            /// <param name="callback">State changed callback</param>
            /// <param name="callbackContext">State changed callback context</param>
            /// <param name="frameCount">Total number of frames</param>
            public RunningAnimationContext(int startFrameIndex, AnimationStateChangedDelegate callback, Object callbackContext, int frameCount)
            {
                _startFrameIndex = startFrameIndex;
                _lastPlayedFrameIndex = startFrameIndex;
                _callback = callback;
                _callbackContext = callbackContext;
                // Sized to the full frame count so that frame indices address it directly, even
                // though entries before the start frame are never filled.
                _frameTimes = new float[frameCount];
                AnimParams = null;
            }

            /// <summary>
            /// Return start frame index
            /// </summary>
            public int StartFrame
            {
                get { return _startFrameIndex; }
            }

            /// <summary>
            /// Return/set latest played frame
            /// </summary>
            public int LastPlayedFrame
            {
                get { return _lastPlayedFrameIndex; }
                set { _lastPlayedFrameIndex = value; }
            }

            /// <summary>
            /// Return state changed callback
            /// </summary>
            public AnimationStateChangedDelegate StateCallback
            {
                get { return _callback; }
            }

            /// <summary>
            /// Return state changed callback context
            /// </summary>
            public Object StateCallbackContext
            {
                get { return _callbackContext; }
            }

            /// <summary>
            /// Return vector of timings to frames (in seconds)
            /// </summary>
            public float [] FrameTimes
            {
                get { return _frameTimes; }
            }
        }

        /// <summary>
        /// Predicate's condition for name search
        /// </summary>
        private class FindFrameByNameCondition
        {
            private String _name;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="name">Frame name</param>
            public FindFrameByNameCondition(String name)
            {
                _name = name;
            }

            /// <summary>
            /// Routine comparing given frame with defined stored in class
            /// </summary>
            /// <param name="frame">Frame to analize</param>
            /// <returns></returns>
            public bool Predicate(KeyFrame frame)
            {
                return frame.Name == _name;
            }
        }

        /// <summary>
        /// Predicate's condition for exact frame number search
        /// </summary>
        private class FindFrameByNumberCondition
        {
            private int _number;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="number">Frame number</param>
            public FindFrameByNumberCondition(int number)
            {
                _number = number;
            }

            /// <summary>
            /// Routine comparing given frame with defined stored in class
            /// </summary>
            /// <param name="frame">Frame to analize</param>
            /// <returns></returns>
            public bool Predicate(KeyFrame frame)
            {
                return frame.FrameNumber == _number;
            }
        }

        /// <summary>
        /// Predicate's condition for nearest frame number search
        /// </summary>
        private class FindFrameByNearestNumberCondition
        {
            private int _number;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="number">Frame number</param>
            public FindFrameByNearestNumberCondition(int number)
            {
                _number = number;
            }

            /// <summary>
            /// Routine comparing given frame with defined stored in class
            /// </summary>
            /// <param name="frame">Frame to analize</param>
            /// <returns></returns>
            public bool Predicate(KeyFrame frame)
            {
                // Matches any frame at or below the number; the search takes the last match.
                return frame.FrameNumber <= _number;
            }
        }
    }
}
