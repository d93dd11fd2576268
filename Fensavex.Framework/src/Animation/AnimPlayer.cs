using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// Игрок для проигрывание анимации.
    /// </summary>
    public class AnimPlayer
    {
        /// <summary>
        /// Обновить анимацию.
        /// </summary>
        /// <param name="time">Current time.</param>
        /// <param name="timeline">Animation timeline.</param>
        /// <param name="obj">Animated object.</param>
        public static void Update(float time, AnimationTimeline timeline, object obj)
        {
            // No timeline selected.
            if (timeline == null)
            {
                // A null timeline makes Update a no-op, so callers need not check.
                return;
            }

            // Update current frame.
            AnimationParam[] animParams = timeline.Update(time);

            // No params of frame data.
            if (animParams == null)
            {
                // Null params means the timeline produced nothing to apply this tick.
                return;
            }

            // Convert target to property object.
            IPropertyProvider propertyProvider = obj as IPropertyProvider;

            // Objects exposing IPropertyProvider receive values by name without reflection; others
            // are set through public properties.
            if (propertyProvider != null)
            {
                // Go through all animation params.
                for (int i = 0; i < animParams.Length; ++i)
                {
                    propertyProvider.SetProperty(animParams[i].ParameterName, animParams[i].ParameterValue);
                }
            }
            else
            {
                // Each parameter name must be a public instance property with a setter of a
                // compatible type, or GetProperty returns null and this throws.
                Type type = obj.GetType();

                // Go through all animation params.
                for (int i = 0; i < animParams.Length; ++i)
                {
                    // Find target properties.
                    PropertyInfo propertyInfo = type.GetProperty(animParams[i].ParameterName);

                    // Set new property value.
                    propertyInfo.SetValue(obj, animParams[i].ParameterValue, null);
                }
            }
        }

        /// <summary>
        /// Запустить на проигрывание анимацию.
        /// </summary>
        /// <param name="currentTime">Текущее игровое время, в секундах.</param>
        /// <param name="timeline">Анимация, которую необходимо запустить.</param>
        /// <param name="startFrameName">Кадр, с которого запустится анимация.</param>
        /// <param name="finishCallback">Метод класса, который вызывается при завершении проигрывания анимации.</param>
        /// <param name="finishContext">Объект, который будет передан в слой старта анимации.</param>
        public static void PlayAnimation(float currentTime, AnimationTimeline timeline, string startFrameName, AnimationStateChangedDelegate finishCallback, object finishContext)
        {
            // No timeline selected.
            if (timeline == null)
            {
                // A null timeline is ignored, as in Update.
                return;
            }

            // Set start frame.
            timeline.PlayAnimation(currentTime, startFrameName, finishCallback, finishContext);
        }

        /// <summary>
        /// Play new animation.
        /// </summary>
        /// <param name="currentTime">Current game time.</param>
        /// <param name="timeline">Animation timeline.</param>
        /// <param name="startFrameIndex">Frame number.</param>
        /// <param name="finishCallback">Finish callback.</param>
        /// <param name="finishContext">Finish callback context.</param>
        public static void PlayAnimation(float currentTime, AnimationTimeline timeline, int startFrameIndex, AnimationStateChangedDelegate finishCallback, object finishContext)
        {
            // No timeline selected.
            if (timeline == null)
            {
                // A null timeline is ignored, as in Update.
                return;
            }

            // Set start frame.
            timeline.PlayAnimation(currentTime, startFrameIndex, finishCallback, finishContext);
        }
    }
}
