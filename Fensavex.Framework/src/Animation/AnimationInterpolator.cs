/*
 * Provides IValueInterpolator implementations that sample a value at currentTime between
 * startValue at startTime and endValue at endTime. The numeric, vector and color versions compute
 * progress as the fraction of elapsed time, with no clamping, so times outside the interval
 * extrapolate past the end values. The step version switches from the start value to the end value
 * at endTime. Each unboxes both values as its exact type, so a boxed value of another type throws
 * InvalidCastException.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fensavex.Framework.Animation
{
  public class ByteLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      // With startTime 1, endTime 3 and currentTime 2, progress is 0.5; equal start and end times
      // make the divisor zero.
      float progress = (currentTime - startTime) / (endTime - startTime);

      // The difference is computed as int and scaled as float, then the sum is cast back, dropping
      // the fraction. From 10 to 20 at progress 0.25 the sum is 12.5, returned as 12.
      return (byte)((byte)startValue + progress * ((byte)endValue - (byte)startValue));
    }
  }

  public class ShortLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);

      return (short)((short)startValue + progress * ((short)endValue - (short)startValue));
    }
  }

  public class IntLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);

      return (int)((int)startValue + progress * ((int)endValue - (int)startValue));
    }
  }

  public class LongLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);

      return (long)((long)startValue + progress * ((long)endValue - (long)startValue));
    }
  }

  public class FloatLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);

      return (float)startValue + progress * ((float)endValue - (float)startValue);
    }
  }

  public class DoubleLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);

      // Progress stays a float and is only widened to double, so the fraction carries float
      // precision.
      return (double)startValue + progress * ((double)endValue - (double)startValue);
    }
  }

  public class Vector2LinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);
      Vector2 start = (Vector2)startValue;
      Vector2 end = (Vector2)endValue;

      // Lerp applies the same progress to each component.
      return Vector2.Lerp(start, end, progress);
    }
  }

  public class Vector3LinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);
      Vector3 start = (Vector3)startValue;
      Vector3 end = (Vector3)endValue;

      return Vector3.Lerp(start, end, progress);
    }
  }

  public class ColorLinearValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      float progress = (currentTime - startTime) / (endTime - startTime);
      Color start = (Color)startValue;
      Color end = (Color)endValue;

      return Color.Lerp(start, end, progress);
    }
  }

  /// <summary>
  /// step interpolator
  /// </summary>
  public class StepValueInterpolator : IValueInterpolator
  {
    public object Sample(float startTime, float endTime, float currentTime, object startValue, object endValue)
    {
      // The test is negated so that a NaN currentTime, which fails every comparison, yields
      // startValue; the end value appears only once currentTime reaches endTime.
      if (!(currentTime >= endTime))
      {
        return startValue;
      }

      return (endValue);
    }
  }
}
