using System;


namespace Fensavex.Framework.FSM {
    /// <summary>
    /// Node is a basic FSM element. It represents a condition to evaluate, 
    /// transition relation to the next node and an activity to run while this node is processed
    /// </summary>
    public class FSMNode {
        #region constuctors
        /// <summary>
        /// Initializes a new instance of the <see cref="FSMNode"/> class.
        /// </summary>
        /// <param name="name"> Name.</param>
        /// <param name="fsm">The FSM.</param>
        /// <param name="activity">Activity delegate.</param>
        /// <param name="enterState">State entry delegate.</param>
        /// <param name="leaveState">State exit delegate.</param>
         public FSMNode(string name, FSM fsm, ActivityFsmDelegate activity, EnterStateFsmDelegate enterState, LeaveStateFsmDelegate leaveState) {
            Name        = name;
            _fsm        = fsm;
            _children   = null;

            _activity   = activity;
            _enterState = enterState;
            _leaveState = leaveState;
        }
        #endregion


        #region public methods
        /// <summary>
        /// Sets the transitions for this node.
        /// </summary>
        /// <param name="children">Array of condition context to evaluate when this notes is processing</param>
        public void SetTransitions(ConditionContext[] children) {
            _children = children;
        }

        public void OnEnter(FSMNode prevNode, object context) {
            if (_enterState != null) {
                _enterState(this, prevNode, context);
            }
        }

        public void OnLeave(FSMNode nextNode, object context) {
            if (_leaveState != null) {
                _leaveState(this, nextNode, context);
            }
        }

        /// <summary>
        /// Updates this node. On each update activity is run, 
        /// if it return false - next node can be credited.
        /// </summary>
        public void Update() {            
        
            if (_activity != null) {
                bool isActive = _activity();

                if (isActive == false) {
                    object nodeContext = null;
                    FSMNode nextNode = EvaluateConditions(out nodeContext);
                
                    if (nextNode != null) {
                        SwitchToNextState(nextNode, nodeContext);
                    }
                }
            }
        }
        #endregion public methods

        /// <summary>
        /// A node with no transition array set is terminal. An empty array is not terminal, but it
        /// never yields a next node.
        /// </summary>
        public bool IsTerminalNode { get { return null == _children;  } }

        #region private methods
        /// <summary>
        /// Transitions are tried in array order and the first match wins, so unconditional entries
        /// should come last. Context comes from the last condition evaluated, or null.
        /// </summary>
        private FSMNode EvaluateConditions(out object context) {
            context = null;
            if (IsTerminalNode == false) {
                int arrayLength = _children.Length;
                for (int i = 0; i < arrayLength; i++) {
                
                    if (_children[i].Condition != null) {
                        bool isConditionMet = _children[i].Condition(out context);

                        if (isConditionMet) {
                            return _children[i].NextNode;  
                        }
                    }
                    else
                        return _children[i].NextNode;  
                }
            }

            return null;
        }

        protected void SwitchToNextState(FSMNode nextNode, object context) {
            _fsm.NavigateTo(nextNode, context);
        }
        #endregion private methods

        public string Name;
        #region private variables - not exposed
        private FSM                 _fsm;
        
        private ActivityFsmDelegate     _activity;
        private EnterStateFsmDelegate   _enterState;
        private LeaveStateFsmDelegate   _leaveState;

        private ConditionContext[]      _children;
        #endregion
    }
}
