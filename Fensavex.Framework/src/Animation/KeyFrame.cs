/*
 * Holds one keyframe of an animation in public fields and also exposes those fields by name
 * through IPropertyProvider. Generic code can therefore fill or read a keyframe using only strings
 * and boxed values. SetProperty and GetProperty accept exactly the six field names, matched
 * case-sensitively, and any other name throws InvalidOperationException.
 */
using System;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Animation
{
    public class KeyFrame : IPropertyProvider
    {
        public string Name;
        public int FrameNumber;
        public float Time;
        public AnimationParam[] Params;
        public AnimationFrameType FrameType;
        public int GotoFrame;

        public KeyFrame()
        {
            Name = string.Empty;
            FrameNumber = 0;
            Time = 0.0f;
            Params = null;
            FrameType = AnimationFrameType.None;
            // A frame keeps these defaults for any property that is never set: an empty name,
            // frame 0, time 0, no params, FrameType None and GotoFrame -1.
            GotoFrame = -1;
        }

        #region IPropertyProvider
        public void SetProperty(string propName, object propValue)
        {
            // Values are cast, not converted. Time needs a boxed float, so passing a boxed double
            // 0.5 throws InvalidCastException. Passing null for FrameNumber, Time or GotoFrame
            // throws NullReferenceException when it is unboxed.
            switch (propName) {
                case "Name":
                    Name = (string)propValue;
                    break;
                case "FrameNumber":
                    FrameNumber = (int)propValue;
                    break;
                case "Time":
                    Time = (float)propValue;
                    break;
                case "Params":
                    Params = (AnimationParam[])propValue;
                    break;
                case "FrameType":
                    FrameType = (AnimationFrameType)propValue;
                    break;
                case "GotoFrame":
                    GotoFrame = (int)propValue;
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        public object GetProperty(string propName)
        {
            switch (propName) {
                case "Name":
                    return Name;
                case "FrameNumber":
                    return FrameNumber;
                case "Time":
                    return Time;
                case "Params":
                    return Params;
                case "FrameType":
                    return FrameType;
                case "GotoFrame":
                    return GotoFrame;
                default:
                    throw new InvalidOperationException();
            }
        }
        #endregion
    }
}
