/*
 * An abstract base for computer-controlled players. It stores the id, person info and thinker
 * given at construction and keeps an Active flag that starts false. Subclasses supply Initialize,
 * SendEvent and Update.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.GameLogic.AI;

namespace Fensavex.Framework.Players
{
    public abstract class AIPlayer : IPlayer, IAIPlayer
    {
        #region Internal fields
        bool _active;
        int _id;

        Fensavex.Framework.GameLogic.AI.IAIThinker _thinker;
        Fensavex.Framework.Core.PersonInfo _personInfo;
        #endregion

        #region Initialization
        public AIPlayer(int id, PersonInfo personInfo, IAIThinker thinker)
        {
            // New AI players stay inactive until Active is set.
            _active = false;
            _id = id;
            _personInfo = personInfo;
            _thinker = thinker;
        }
        #endregion

        #region IPlayer interface
        public string Name
        {
            get
            {
                // With no person info, Name returns an empty string instead of dereferencing null.
                if (_personInfo != null)
                    return _personInfo.Name;
                return string.Empty;
            }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public int ID
        {
            get { return _id; }
        }

        public abstract void Initialize();

        #endregion

        #region IAIPlayer interface
        public PersonInfo PersonInfo
        {
            get { return _personInfo; }
        }

        public IAIThinker Thinker
        {
            get { return _thinker; }
        }


        public abstract void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args);
        #endregion
        public abstract void Update(Microsoft.Xna.Framework.GameTime time);
    }
}
