/*
 * Before-and-after pair of booleans posted with both guide events: visibility for StateChanged and
 * trial mode for TrialStateChanged, and the two values differ every time GuideHelperComponent
 * posts one.
 */
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Core
{
    public class GuideStateChangedEventArgs : EventComponentArgs
    {
        private bool _prevState;
        private bool _currentState;

        public GuideStateChangedEventArgs(bool prevState, bool currentState)
        {
            _prevState = prevState;
            _currentState = currentState;
        }

        public bool PrevState
        {
            get { return _prevState; }
        }

        public bool CurrentState
        {
            get { return _currentState; }
        }
    }
}
