// Stand-in for XNA's Xbox LIVE parts (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks;
// not rebuilt: no LIVE service, one local profile signed in on this machine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private string _gamertag;

        internal Gamer(string gamertag)
        {
            _gamertag = gamertag;
        }

        public string Gamertag
        {
            get { return _gamertag; }
        }

        public object Tag { get; set; }

        public bool IsDisposed { get; internal set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return LiveAsyncResult.Begin(delegate
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Gamer", "The gamer is no longer signed in or in the session.");
                }
                return new GamerProfile();
            }, callback, asyncState);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return LiveAsyncResult.End<GamerProfile>(result);
        }
    }

    /// <summary>
    /// A local profile; there is no LIVE here, so no profile is signed in to LIVE.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private static readonly SignedInGamer[] _slots = new SignedInGamer[4];

        private PlayerIndex _playerIndex;
        private GamerPrivileges _privileges;
        private AvatarDescription _avatar;

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        private SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            _playerIndex = playerIndex;
            _privileges = new GamerPrivileges();
            // Each sign-in gets a freshly randomized avatar in this stub, whereas XNA gives the
            // profile's own saved avatar.
            _avatar = AvatarDescription.CreateRandom();
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        public GamerPrivileges Privileges
        {
            get { return _privileges; }
        }

        public AvatarDescription Avatar
        {
            get { return _avatar; }
        }

        public bool IsSignedInToLive
        {
            // Always false in this stub, unlike XNA, where this reports whether the profile is
            // signed in to Xbox LIVE.
            get { return false; }
        }

        /// <summary>
        /// The profiles signed in now, in player order.
        /// </summary>
        internal static List<SignedInGamer> SignedInNow()
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            lock (_slots)
            {
                foreach (SignedInGamer gamer in _slots)
                {
                    if (gamer != null)
                    {
                        gamers.Add(gamer);
                    }
                }
            }
            return gamers;
        }

        internal static void SignIn(PlayerIndex playerIndex, string gamertag)
        {
            SignOut(playerIndex);
            SignedInGamer gamer = new SignedInGamer(gamertag, playerIndex);
            lock (_slots)
            {
                _slots[(int)playerIndex] = gamer;
            }
            EventHandler<SignedInEventArgs> handler = SignedIn;
            if (handler != null)
            {
                handler(null, new SignedInEventArgs(gamer));
            }
        }

        internal static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer;
            lock (_slots)
            {
                gamer = _slots[(int)playerIndex];
                _slots[(int)playerIndex] = null;
            }
            if (gamer == null)
            {
                return;
            }
            gamer.IsDisposed = true;
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
            {
                handler(null, new SignedOutEventArgs(gamer));
            }
        }
    }

    /// <summary>
    /// Has no members in this stub, unlike XNA, whose profile carries values such as gamer score,
    /// motto and reputation, and a gamer picture.
    /// </summary>
    public class GamerProfile
    {
        internal GamerProfile()
        {
        }
    }

    /// <summary>
    /// Has no members in this stub, unlike XNA, whose privileges report what the profile may do,
    /// such as joining online sessions or buying content.
    /// </summary>
    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        private SignedInGamer _gamer;

        public SignedInEventArgs(SignedInGamer gamer)
        {
            _gamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        private SignedInGamer _gamer;

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            _gamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }
    }

    /// <summary>
    /// A live, read-only view of a session's gamers.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }

    /// <summary>
    /// Runs the stand-in's gamer services each frame: on its first Update it signs one local
    /// profile in as PlayerIndex.One (gamertag from the FENSAVEX_GAMERTAG environment setting,
    /// "Player1" by default), and every Update completes the Begin* calls made before it.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        private const string GamertagSetting = "FENSAVEX_GAMERTAG";
        private const string DefaultGamertag = "Player1";

        private static readonly Queue<KeyValuePair<PlayerIndex, string>> _signInChanges = new Queue<KeyValuePair<PlayerIndex, string>>();
        private bool _started;

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            LiveAsyncResult.CompletePending();

            if (!_started)
            {
                _started = true;
                string gamertag = Environment.GetEnvironmentVariable(GamertagSetting);
                SignedInGamer.SignIn(PlayerIndex.One, string.IsNullOrWhiteSpace(gamertag) ? DefaultGamertag : gamertag.Trim());
            }

            while (true)
            {
                KeyValuePair<PlayerIndex, string> change;
                lock (_signInChanges)
                {
                    if (_signInChanges.Count == 0)
                    {
                        break;
                    }
                    change = _signInChanges.Dequeue();
                }
                if (change.Value == null)
                {
                    SignedInGamer.SignOut(change.Key);
                }
                else
                {
                    SignedInGamer.SignIn(change.Key, change.Value);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// For tests only: signs a profile in as playerIndex on the next Update (a profile already
        /// there is signed out first).
        /// </summary>
        public static void SimulateSignIn(PlayerIndex playerIndex, string gamertag)
        {
            if (string.IsNullOrEmpty(gamertag))
            {
                throw new ArgumentNullException("gamertag");
            }
            lock (_signInChanges)
            {
                _signInChanges.Enqueue(new KeyValuePair<PlayerIndex, string>(playerIndex, gamertag));
            }
        }

        /// <summary>
        /// For tests only: signs the profile of playerIndex out on the next Update.
        /// </summary>
        public static void SimulateSignOut(PlayerIndex playerIndex)
        {
            lock (_signInChanges)
            {
                _signInChanges.Enqueue(new KeyValuePair<PlayerIndex, string>(playerIndex, null));
            }
        }
    }
}
