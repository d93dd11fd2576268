/*
 * Global lookup that chooses the interpolator for a value type and an interpolation mode. The
 * static constructor fills the linear table once, before the class is first used. GetInterpolator
 * answers every non-linear request with the same shared step interpolator, whatever the type.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Animation
{
    public class InterpolatorRegistry
    {
        #region Class Members
        static private InterpolatorCollection _linearIpols;
        //return this as a nop interpolator
        static private StepValueInterpolator _stepIpol;
        #endregion

        static InterpolatorRegistry()
        {
            _linearIpols = new InterpolatorCollection();
            _stepIpol = new StepValueInterpolator();
            RegisterLinearInterpolators();
        }

        public static IValueInterpolator GetInterpolator(Type type, AnimInterpolationType ipolType)
        {
            if (AnimInterpolationType.Linear != ipolType) {
                return _stepIpol;
            }
            // A linear request for a type that is not registered below, such as Vector4 or string,
            // gets null back from the collection.
            return _linearIpols.GetInterpolator(type);
        }

        /// <summary>
        /// Nine types get a linear interpolator: the integer types byte, short, int and long, plus
        /// float, double, Vector2, Vector3 and Color.
        /// </summary>
        private static void RegisterLinearInterpolators()
        {
            _linearIpols.RegisterInterpolator(typeof(byte), new ByteLinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(short), new ShortLinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(int), new IntLinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(long), new LongLinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(float), new FloatLinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(double), new DoubleLinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(Vector2), new Vector2LinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(Vector3), new Vector3LinearValueInterpolator());
            _linearIpols.RegisterInterpolator(typeof(Color), new ColorLinearValueInterpolator());
        }
    }
}
