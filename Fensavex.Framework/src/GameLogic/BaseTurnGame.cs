using System;

using Fensavex.Framework.FSM;


namespace Fensavex.Framework.GameLogic {
    /// <summary>
    /// Base turn game class. 
    /// Aggregates FSM, BaseState and BaseLogic. 
    /// </summary>
    public class BaseTurnGame : IFensavexGame {
        protected BaseState _state;
        protected BaseLogic _logic;
        protected FSM.FSM _fsm;


        #region IFensavexGame methods
        /// <summary>
        /// The base implementation reports failure; derived games override it.
        /// </summary>
        public virtual bool Initialize(Object context) {
            return false;
        }

        /// <summary>
        /// The FSM advances before the state and logic in each tick. Each step is skipped while it
        /// is null.
        /// </summary>
        public virtual void Update() {
            if (FSM != null) FSM.Update();
            if(GameState != null) GameState.Update();
            if (GameLogic != null) GameLogic.Update();
        }

        public virtual void Freeze() {            
            
        }

        public virtual void UnFreeze() {
            
        }

        public virtual void Terminate(bool force) {
            
        }

        #endregion

        #region Properties and Fields
        /// <summary>
        /// Gets or sets the game state.
        /// </summary>
        /// <value>The game state.</value>
        public BaseState GameState { get { return _state; } set { _state = value; } }
        /// <summary>
        /// Gets the game logic.
        /// </summary>
        /// <value>The game logic.</value>
        public BaseLogic GameLogic { get { return _logic; } }
        /// <summary>
        /// Gets the FSM.
        /// </summary>
        /// <value>The FSM.</value>
        public FSM.FSM FSM { get { return _fsm; } }

        #endregion
    }
}
