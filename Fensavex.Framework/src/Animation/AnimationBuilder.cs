/*
 * Builds AnimationTimeline objects step by step through a state machine: BeginTimeline, then for
 * each key frame BeginFrame, any number of AddProperty calls and EndFrame, then EndTimeline. Each
 * call checks the current state and throws InvalidOperationException when made out of order, for
 * example AddProperty before BeginFrame or BeginTimeline twice. Properties gather in a list until
 * EndFrame copies them onto the frame, and frames gather until EndTimeline copies them into the
 * timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fensavex.Framework.Animation
{
  public class AnimationBuilder
  {
    #region Built-in types
    private enum AnimationBuilderState
    {
      None,
      Ready,
      TimelineStarted,
      FrameStarted
    };
    #endregion

    #region Constructors
    public AnimationBuilder()
    {
      _state = AnimationBuilderState.Ready;
      _framesPerSecond = 0;
      _keyframes = new List<KeyFrame>();
      _params = new List<AnimationParam>();
    }
    #endregion

    #region Public members
    public void BeginTimeline(int framesPerSecond)
    {
      if (AnimationBuilderState.Ready != _state)
      {
        // builder is not ready to start new timeline
        throw new InvalidOperationException();
      }

      _framesPerSecond = framesPerSecond;
      _state = AnimationBuilderState.TimelineStarted;
    }

    /// <summary>
    /// Passing false keeps the collected key frames, so the next timeline starts with them. Frames
    /// 0 and 10 ended with false, then frame 20 added, give a second timeline of 0, 10 and 20. The
    /// state returns to Ready either way.
    /// </summary>
    public AnimationTimeline EndTimeline(bool finalize)
    {
      if (AnimationBuilderState.TimelineStarted != _state)
      {
        // no timeline is actually started
        throw new InvalidOperationException();
      }

      // ToArray gives the timeline its own array, so later clearing of or adding to the list does
      // not change it.
      KeyFrame[] keyFrameArray = _keyframes.ToArray();
      AnimationTimeline timeline = new AnimationTimeline(keyFrameArray, _framesPerSecond);
      _state = AnimationBuilderState.Ready;

      if (finalize)
      {
        _keyframes.Clear();
      }

      // reset internal members
      _params.Clear();
      _currentFrame = null;
      _framesPerSecond = 0;

      return timeline;
    }

    public AnimationTimeline EndTimeline()
    {
      return EndTimeline(true);
    }

    public void BeginFrame(string frameName, int frameNumber, AnimationFrameType frameType, int gotoFrame)
    {
      if (AnimationBuilderState.TimelineStarted != _state)
      {
        // timeline is not started
        throw new InvalidOperationException();
      }

      // change state
      _state = AnimationBuilderState.FrameStarted;
      _currentFrame = new KeyFrame();
      _currentFrame.Name = frameName;
      _currentFrame.FrameNumber = frameNumber;
      _currentFrame.FrameType = frameType;
      _currentFrame.GotoFrame = gotoFrame;
    }

    public void EndFrame()
    {
      if (AnimationBuilderState.FrameStarted != _state)
      {
        // frame is not started
        throw new InvalidOperationException();
      }

      // Properties are copied to an array in the order they were added, then the list is cleared
      // for the next frame.
      _currentFrame.Params = _params.ToArray();
      _keyframes.Add(_currentFrame);
      _currentFrame = null;
      _params.Clear();
      _state = AnimationBuilderState.TimelineStarted;
    }

    public void AddProperty(string propertyName, object propertyValue, AnimInterpolationType interpolationType)
    {
      if (AnimationBuilderState.FrameStarted != _state)
      {
        // frame is not started
        throw new InvalidOperationException();
      }

      AnimationParam param = new AnimationParam(propertyName, propertyValue, interpolationType);
      _params.Add(param);
    }
    #endregion

    #region Private mebers
    private AnimationBuilderState _state;
    private int _framesPerSecond;
    private List<KeyFrame> _keyframes;
    private List<AnimationParam> _params;
    private KeyFrame _currentFrame;
    #endregion
  }
}
