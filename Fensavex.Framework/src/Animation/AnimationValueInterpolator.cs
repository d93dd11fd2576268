namespace Fensavex.Framework.Animation
{
    /// <summary>
    /// Generic interpolator for any value
    /// </summary>
    public interface IValueInterpolator
    {
        /// <summary>
        /// Sample runtime
        /// </summary>
        /// <param name="startTime">Time of starting parameter (seconds)</param>
        /// <param name="endTime">Time of ending parameter (seconds)</param>
        /// <param name="currentTime">Current time in seconds</param>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <returns></returns>
        object Sample(float startTime, float endTime, float currentTime, 
            object startValue, object endValue);
    }

    /// <summary>
    /// Common animation parameter types
    /// </summary>
    public enum AnimInterpolationType
    {
        /// <summary>
        /// Passed to InterpolatorRegistry together with the value type to pick the sampler.
        /// </summary>
        None,                       // no interpolation
        Step,                       // step function
        /// <summary>
        /// Interpolation runs between the start frame's and end frame's times, using the clamped
        /// current time.
        /// </summary>
        Linear,                     // linear interpolation
    }
}
