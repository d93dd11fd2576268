/*
 * Abstract player tied to one signed-in gamer. PlayerIndex, Privileges, Name and Avatar are read
 * live from that SignedInGamer each time they are asked for, while the numeric ID and the Active
 * flag are stored here. Subclasses supply initialization, per-frame updating and event delivery
 * through the abstract members.
 */
using Fensavex.Framework;
using Fensavex.Framework.Event;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.Players
{
    /// <summary>
    /// Base class for a local player.
    /// </summary>
    public abstract class LocalPlayer : IPlayer, ILocalPlayer, ILivePlayer
    {
        private bool _active;
        private int _id;

        private SignedInGamer _gamer;

        public LocalPlayer(int id, SignedInGamer signedInGamer)
        {
            // A player starts inactive, and only the Active setter changes the flag afterwards.
            _active = false;
            _gamer = signedInGamer;
            // Storing this player in the gamer's Tag lets code that holds only the SignedInGamer
            // reach its LocalPlayer. A null gamer throws at this line, before _id is set.
            _gamer.Tag = this;
            _id = id;
        }

        //ILocalPlayer members

        public PlayerIndex PlayerIndex
        {
            get { return _gamer.PlayerIndex; }
        }

        //IPlayer members

        public GamerPrivileges Privileges
        {
            get { return _gamer.Privileges; }
        }

        public string Name
        {
            get { return _gamer.Gamertag; }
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

        //ILivePlayer members

        public Gamer LiveGamer
        {
            get { return _gamer; }
        }

        public AvatarDescription Avatar
        {
            get { return _gamer.Avatar; }
            set { }
        }

        public string GamerTag { get; set; }
    
        #region abstract methods
        public abstract void Initialize();

        public abstract void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args);

        public abstract void Update(GameTime time);
        #endregion
    }
}
