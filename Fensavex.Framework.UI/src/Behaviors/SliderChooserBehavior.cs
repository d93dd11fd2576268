/*
 * Adds arrow and focus visuals to the slider. Two named child controls are shown or hidden
 * depending on whether the value can still move toward the minimum or the maximum, and the
 * progress indicator is tinted White while focused and Grey otherwise. Arrow visibility is
 * recomputed inside UpdateCurrentProgress, so every refresh the base slider makes also updates the
 * arrows. This covers creation, value changes and name changes.
 */
using GarageGames.Torque.Core;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.UI.Behaviors
{
    public class SliderChooserBehavior : SliderBehavior
    {
        public SliderChooserBehavior()
        {
            _leftArrowName = null;
            _rightArrowName = null;
        }

        #region Properties

        public string LeftArrowName
        {
            get { return _leftArrowName; }
            set
            {
                _leftArrowName = value;
                OnArrowNameChanged();
            }
        }

        public string RightArrowName
        {
            get { return _rightArrowName; }
            set
            {
                _rightArrowName = value;
                OnArrowNameChanged();
            }
        }

        #endregion

        /// <summary>
        /// Tint colors as RGBA: White is all ones, and Grey halves red, green and blue while
        /// keeping alpha at 1. They are public fields, so each instance can replace them.
        /// </summary>
        public Vector4 White = new Vector4(1f);
        public Vector4 Grey = new Vector4(0.5f, 0.5f, 0.5f, 1f);
  
        #region Override Protected Methods

        public override void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
            // The base runs first, so the focus event is posted before the tint changes.
            base.OnFocusedChanged(oldFocus, newFocus);

            UIContainer container = Owner as UIContainer;
            if (container != null)
            {
                UIContainer progressIndicator = container.FindChildByName(_progressIndicatorName);
                if (progressIndicator != null)
                {
                    if (newFocus)
                    {
                        progressIndicator.BaseColor = White;
                    }
                    else
                    {
                        progressIndicator.BaseColor = Grey;
                    }
                }
            } 
        }

        /// <summary>
        /// Owner must already be a UIElement here, because FindChildByName is called without a null
        /// check. The tint is set before base.OnCreate, whose refreshes then also set the arrows.
        /// </summary>
        public override bool OnCreate(object initParams)
        {
            UIElement element = Owner as UIElement;
            UIContainer progressIndicator = element.FindChildByName(_progressIndicatorName);
            if (progressIndicator != null)
            {
                progressIndicator.BaseColor = element.Focused ?  White : Grey;
            } 

            return base.OnCreate(initParams);
        }

        protected override void UpdateCurrentProgress(long currentProgress, long prevProgress, string controlName)
        {
            // The arrows follow the value being drawn. With min 0 and max 10, a value of 0 hides
            // the left arrow and shows the right one, 10 does the reverse, and any value between
            // shows both.
            UpdateArrow(_leftArrowName, (currentProgress > _minValue));
            UpdateArrow(_rightArrowName, (currentProgress < _maxValue));

            base.UpdateCurrentProgress(currentProgress, prevProgress, controlName);
        }

        #endregion

        /// <summary>
        /// Re-applies the current value so that a new arrow name takes effect immediately.
        /// </summary>
        protected void OnArrowNameChanged()
        {
            UpdateCurrentProgress(_currentProgress, _currentProgress, _progressIndicatorName);
        }

        /// <summary>
        /// Does nothing when the name is null, the owner is not a UIContainer or no child has that
        /// name.
        /// </summary>
        protected void UpdateArrow(string arrowName, bool renderable)
        {
            if (arrowName != null)
            {
                UIContainer container = Owner as UIContainer;
                if (container != null)
                {
                    UIContainer arrowContainer = container.FindChildByName(arrowName);
                    if (arrowContainer != null)
                    {
                        arrowContainer.Renderable = renderable;
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Arrow names are handled here; all other names fall through to the slider's own
        /// properties.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "LeftArrowName":
                    LeftArrowName = (string)propValue;
                    break;
                case "RightArrowName":
                    RightArrowName = (string)propValue;
                    break;
                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        public override object GetProperty(string propName)
        {
            object propValue;
            switch (propName)
            {
                case "LeftArrowName":
                    propValue = LeftArrowName;
                    break;
                case "RightArrowName":
                    propValue = RightArrowName;
                    break;
                default:
                    propValue = base.GetProperty(propName);
                    break;
            }

            return propValue;
        }

        #endregion

        #region Members

        protected string _leftArrowName;
        protected string _rightArrowName;

        #endregion
    }
}
