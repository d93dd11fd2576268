  /*
   * Shows a bounded long value by scrubbing the timelines of a named indicator child, and of that
   * child's direct children, to a frame proportional to the progress, and by writing a legend
   * string into a named text child. Each property setter calls its On*Changed hook, which redraws
   * through UpdateCurrentProgress and UpdateCurrentLegend only once Owner is set, and OnCreate
   * does the first draw. Progress is clamped to MinValue..MaxValue when set, turned into a
   * fraction of the range and rounded onto frame indices; the current frame is marked Hold and
   * PlayAnimation is called with the lower of the previous and current frames. The legend comes
   * from an optional formatter created from a type name, or from the plain number.
   */
  using System;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Text;
using Fensavex.Framework.Animation;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;
  
  namespace Fensavex.Framework.UI.Behaviors
  {
    public class ProgressBarBehavior : CodeBehindComponent, IControlHandler, IPropertyProvider
    {
      #region Fields
      protected long _minValue;
      /// <summary>
      /// Both bounds start at 0, so any progress set before the range is clamped to 0.
      /// </summary>
      protected long _maxValue;
      protected long _currentProgress;
      protected string _legendTemplate;
      protected string _legendFormatterTypeName;
      protected string _legendTextName;
      protected string _progressIndicatorName;
      /// <summary>
      /// Created from _legendFormatterTypeName; while null the legend shows the plain number.
      /// </summary>
      protected IUITextFormatter _legendFormatter;
      #endregion //Fields
      
      #region Constructors
      public ProgressBarBehavior()
      {
        _minValue = 0;
        _maxValue = 0;
        _currentProgress = 0;
        _legendTemplate = null;
        _legendFormatterTypeName = null;
        _legendTextName = null;
        _progressIndicatorName = null;
        _legendFormatter = null;
      }
      #endregion //Constructors 
  
      #region IControlHandler Members
      public virtual void OnFocusedChanged(bool oldFocus, bool newFocus)
      {
      }
  
      public void OnEnabledChanged(bool oldEnabled, bool newEnabled)
      {
      }
  
      public void OnUnfocusedInputChanged(bool oldUnfocusedInput, bool newUnfocusedInput)
      {
      }
  
      public void OnNavUpChanged(UIControl oldNavUp, UIControl newNavUp)
      {
      }
  
      public void OnNavDownChanged(UIControl oldNavDown, UIControl newNavDown)
      {
      }
  
      public void OnNavLeftChanged(UIControl oldNavLeft, UIControl newNavLeft)
      {
      }
  
      public void OnNavRightChanged(UIControl oldNavRight, UIControl newNavRight)
      {
      }
  
      public void OnTriggerChanged(TriggerEventContext[] oldTrigger, TriggerEventContext[] newTrigger)
      {
      }
  
      public bool OnTrigger(EventID eventID, ControlTriggerArgs args)
      {
        return false;
      }
      
      /// <summary>
      /// Draws with the previous and current progress equal, so playback starts at the current
      /// frame itself.
      /// </summary>
      public virtual bool OnCreate(object initParams)
      {
        UpdateCurrentProgress(_currentProgress, _currentProgress, _progressIndicatorName);
        UpdateCurrentLegend();
        return false;
      }
      #endregion //IControlHandler Members
  
      #region Behavior Properties declaration
      /// <summary>
      /// Gets or Sets current progress
      /// </summary>
      public long CurrentProgress
      {
        get
        {
          return _currentProgress;
        }
        set 
        {
          // Clamps to the minimum first and then the maximum, so when the minimum is above the
          // maximum the maximum wins. Example: with 0..100, 150 becomes 100 and -5 becomes 0; with
          // min 10 and max 5, setting 7 becomes 10 and then 5.
          long prevProgress = _currentProgress;
          _currentProgress = value;
          
          if( _currentProgress < _minValue )
            _currentProgress = _minValue;
  
          if( _currentProgress > _maxValue )
            _currentProgress = _maxValue;
            
          // The hook gets the clamped value and the value held before this set.
          OnCurrentProgressChanged(_currentProgress, prevProgress);
        }
      }
      
      /// <summary>
      /// Gets or Sets the minimum progress value
      /// </summary>
      public long MinValue
      {
        get
        {
          return _minValue;
        }
        set 
        {
          // The stored progress is not re-clamped here; a progress now below the minimum gives a
          // negative fraction, which can round to a negative frame, and the indicator is then left
          // as it was.
          _minValue = value;
          OnMinValueChanged();
        }
      }
  
      /// <summary>
      /// Gets or Sets the maximum progress value
      /// </summary>
      public long MaxValue
      {
        get
        {
          return _maxValue;
        }
        set 
        {
          _maxValue = value;
          OnMaxValueChanged();
        }
      }
      
      /// <summary>
      /// Gets or Sets the legend text template
      /// </summary>
      public string LegendTemplate
      {
        get
        {
          return _legendTemplate;
        }
        set 
        {
          _legendTemplate = value;
          OnLegendChanged();
        }
      }
  
      /// <summary>
      /// Gets or Sets the legend formatter type name
      /// </summary>
      public string LegendFormatterTypeName
      {
        get
        {
          return _legendFormatterTypeName;
        }
        set 
        {
          _legendFormatterTypeName = value;
          OnLegendFormatterChanged();
        }
      }
  
      /// <summary>
      /// Gets or Sets the legend name
      /// </summary>
      public string LegendTextName
      {
        get
        {
          return _legendTextName;
        }
        set 
        {
          _legendTextName = value;
          OnLegendNameChanged();
        }
      }
      
      /// <summary>
      /// Gets or Sets the progress indicator name
      /// </summary>
      public string ProgressIndicatorName
      {
        get
        {
          return _progressIndicatorName;
        }
        set 
        {
          _progressIndicatorName = value;
          OnProgressIndicatorNameChanged();
        }
      }
      #endregion //Behavior Properties
      
      #region Behavior Methods and Properties
      protected virtual void OnMinValueChanged()
      {
        if( Owner != null )
        {
          UpdateCurrentProgress(_currentProgress, _currentProgress, _progressIndicatorName);
          UpdateCurrentLegend();
        }
      }
      
      protected virtual void OnMaxValueChanged()
      {
        if( Owner != null )
        {
          UpdateCurrentProgress(_currentProgress, _currentProgress, _progressIndicatorName);
          UpdateCurrentLegend();
        }
      }
      
      /// <summary>
      /// Only the indicator is redrawn; the legend does not depend on the indicator name.
      /// </summary>
      protected virtual void OnProgressIndicatorNameChanged()
      {
        if( Owner != null )
        {
          UpdateCurrentProgress(_currentProgress, _currentProgress, _progressIndicatorName);
        }
      }
      
      protected virtual void OnLegendNameChanged()
      {
        if( Owner != null )
        {
          UpdateCurrentLegend();
        }
      }
      
      protected virtual void OnLegendChanged()
      {
        if( Owner != null )
        {
          UpdateCurrentLegend();
        }
      }
      
      protected virtual void OnCurrentProgressChanged(long currentProgress, long prevProgress)
      {
        if( Owner != null )
        {
          UpdateCurrentProgress(currentProgress, prevProgress, _progressIndicatorName);
          UpdateCurrentLegend();
        }
      }
      
      /// <summary>
      /// Not gated on Owner; UpdateCurrentLegend does its own owner check. A null or empty name
      /// leaves the previous formatter in place. Activator.CreateInstance needs a parameterless
      /// constructor, and a type that does not implement IUITextFormatter yields null, so the
      /// legend falls back to the plain number.
      /// </summary>
      protected virtual void OnLegendFormatterChanged()
      {
        if( _legendFormatterTypeName != null && _legendFormatterTypeName != String.Empty )
        {
          Type legendFormatterType = TypeHelper.GetPrivateType(_legendFormatterTypeName, true);
          _legendFormatter = Activator.CreateInstance(legendFormatterType) as IUITextFormatter;
          UpdateCurrentLegend();
        }
      }
      
      /// <summary>
      /// The indicator element and each of its direct children are set to the same fraction, so
      /// several layered timelines move together. Every child is a UIContainer, since the child list
      /// holds only those.
      /// </summary>
      protected virtual void UpdateCurrentProgress(long currentProgress, long prevProgress, string controlName)
      {
        if( controlName != null )
        {
          UIElement ownerElement = Owner as UIElement;
          if( ownerElement != null )
          {
            UIElement progressIndicatorElement = ownerElement.FindChildByName(controlName) as UIElement;
            if( progressIndicatorElement != null )
            {
              // Both values are turned into fractions of the range before being mapped onto each
              // element's own frame count.
              double currentPercents = ProgressToPercents(currentProgress);
              double prevPercents = ProgressToPercents(prevProgress);
              
              UpdateProgressElementState(progressIndicatorElement, currentPercents, prevPercents);
              
              int numChildren = progressIndicatorElement.GetChildCount();
              for( int i = 0; i < numChildren; i++ )
              {
                UIContainer child = progressIndicatorElement.GetAt(i) as UIContainer;
                UpdateProgressElementState(child, currentPercents, prevPercents);
              }
            }
          }
        }
      }
      
      /// <summary>
      /// Both frames are computed on this element's timeline, and nothing happens when either is -1
      /// (no timeline or no frames). Every frame is reset to Normal before the current one is
      /// marked Hold, so only one Hold frame remains. Example: 11 frames and progress 30 rising to
      /// 70 of 0..100 give frames 3 and 7; frame 7 is held and the animation is played from frame
      /// 3. Falling from 70 to 30 holds frame 3 and plays from 3.
      /// </summary>
      protected void UpdateProgressElementState(UIContainer container, double currentPercents, double prevPercents)
      {
        int currentFrame = PercentsToFrameIndex(currentPercents, container);
        int  prevFrame = PercentsToFrameIndex(prevPercents, container);
        
        if( currentFrame >= 0 && prevFrame >= 0 )
        {
          // Keyframes are cloned once, tracked by KeyframesCloned, before frame types are changed.
          if( container.Timeline.KeyframesCloned == false )
            container.Timeline.CloneKeyframes();
            
          ClearFramesStatus(container.Timeline);
          
          AssignFrameType(AnimationFrameType.Hold, currentFrame, container.Timeline);
          
          int frameIndex = (currentFrame > prevFrame ? prevFrame : currentFrame);
                  
          container.PlayAnimation(frameIndex, false);
        }
      }
                    
      /// <summary>
      /// Always formats the stored progress, not a hook argument. The formatter gets the progress
      /// and the template; without one the template is ignored. Skipped when no legend name is set,
      /// Owner is not a UIElement or the named child is missing.
      /// </summary>
      protected virtual void UpdateCurrentLegend()
      {
        if( _legendTextName != null )
        {
          UIElement ownerElement = Owner as UIElement;
          if(ownerElement != null)
          {
            UIElement legendElement = ownerElement.FindChildByName(_legendTextName) as UIElement;
            if( legendElement != null )
            {
              string legendText = (_legendFormatter != null ? _legendFormatter.Format(_currentProgress, _legendTemplate) : _currentProgress.ToString());
              legendElement.Text = legendText;
            }
          }
        }
      }
      
      /// <summary>
      /// Gives the progress as a fraction of the range, 0.0 when the range is zero or negative,
      /// capped at 1.0 but not floored at 0. Example: min 20, max 120 and progress 70 give 50 / 100
      /// = 0.5.
      /// </summary>
      protected double ProgressToPercents(long currentProgress)
      {
        double range = _maxValue - _minValue;
        double progress = currentProgress - _minValue;
        
        double currPercent = range > 0 ? progress / range : 0.0;
        return currPercent < 1.0 ? currPercent : 1.0;
      }
      #endregion //Behavior Methods and Properties
  
      #region Helper Functions
      /// <summary>
      /// Scales the fraction onto frames 0 to N - 1; Math.Round rounds halves to the even number,
      /// so 0.5 with 4 frames gives 1.5, rounded to frame 2, and with 6 frames gives 2.5, rounded
      /// to frame 2. Returns -1 when there is no timeline or no frames.
      /// </summary>
      protected int PercentsToFrameIndex(double percents, UIContainer progressElement)
      {
        AnimationTimeline timeline = progressElement.Timeline;
        if( timeline != null )
        {
          if( timeline.Frames != null && timeline.Frames.Length > 0 )
          {    
            return (int)Math.Round(percents * (timeline.Frames.Length - 1));
          }
        }
        
        return -1;
      }
      
      /// <summary>
      /// Resets every frame to Normal so a Hold from an earlier update does not remain.
      /// </summary>
      protected void ClearFramesStatus(AnimationTimeline timeline)
      {
        if( timeline != null )
        {
          if( timeline.Frames != null )
          {
            for( int i = 0; i < timeline.Frames.Length; i++ )
            {
              timeline.Frames[i].FrameType = AnimationFrameType.Normal;
            }
          }
        }
      }
      
      /// <summary>
      /// The index is checked only when the timeline has frames; an index outside the frame array
      /// throws ArgumentOutOfRangeException.
      /// </summary>
      protected void AssignFrameType(AnimationFrameType frameType, int frameIndex, AnimationTimeline timeline)
      {
        if( timeline != null )
        { 
          if( timeline.Frames != null )
          {
            if( frameIndex < 0 || frameIndex >= timeline.Frames.Length )
              throw new ArgumentOutOfRangeException("frameIndex");
              
            timeline.Frames[frameIndex].FrameType = frameType;
          }
        }
      }
      #endregion
  
      #region IPropertyProvider Properties and Methods declaration
      /// <summary>
      /// Goes through the property setters so clamping and redraws apply. Numeric values must be
      /// boxed longs, since unboxing a boxed int to long throws InvalidCastException; unknown names
      /// throw InvalidOperationException.
      /// </summary>
      public virtual void SetProperty(string propName, object propValue)
      {
        switch( propName )
        {
          case "CurrentProgress":
          {
            CurrentProgress = (long) propValue;
            break;
          }
          
          case "MinValue":
          {
            MinValue = (long) propValue;
            break;
          }
  
          case "MaxValue":
          {
            MaxValue = (long) propValue;
            break;
          }
  
          case "LegendTemplate":
          {
            LegendTemplate = (string) propValue;
            break;
          }
  
          case "LegendFormatterTypeName":
          {
            LegendFormatterTypeName = (string) propValue;
            break;
          }
  
          case "LegendTextName":
          {
            LegendTextName = (string) propValue;
            break;
          }
  
          case "ProgressIndicatorName":
          {
            ProgressIndicatorName = (string) propValue;
            break;
          }
  
          default:
          {
            throw new InvalidOperationException();
          }
        }
      }
  
      /// <summary>
      /// Numeric properties come back as boxed longs; unknown names throw
      /// InvalidOperationException.
      /// </summary>
      public virtual object GetProperty(string propName)
      {
        switch( propName )
        {
          case "CurrentProgress":
          {
            return CurrentProgress;
          }
          
          case "MinValue":
          {
            return MinValue;
          }
  
          case "MaxValue":
          {
            return MaxValue;
          }
  
          case "LegendTemplate":
          {
            return LegendTemplate;
          }
  
          case "LegendFormatterTypeName":
          {
            return LegendFormatterTypeName;
          }
  
          case "LegendTextName":
          {
            return LegendTextName;
          }
  
          case "ProgressIndicatorName":
          {
            return ProgressIndicatorName;
          }
  
          default:
          {
            throw new InvalidOperationException();
          }
        }
      }
      #endregion
    }
  }
