/*
 * Pairs a transition condition with the node it leads to. An FSM node tries its list of these in
 * order and takes the first one whose condition holds; a null condition counts as always met.
 */
namespace Fensavex.Framework.FSM {
    /// <summary>
    /// Params needed to make node transition
    /// </summary>
    public class ConditionContext {
        public ConditionContext(ConditionalFsmDelegate condition, FSMNode nextNode) {
            _condition  = condition;
            _nextNode   = nextNode;
        }

        public ConditionalFsmDelegate   Condition   { get { return _condition; } }
        public FSMNode                  NextNode    { get { return _nextNode; } }


        #region private variables - not exposed
        private ConditionalFsmDelegate  _condition;
        private FSMNode                 _nextNode;
        #endregion
    }
}
