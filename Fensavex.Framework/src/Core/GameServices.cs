using System;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Helper service wrapper to access XNA services
    /// </summary>
    public class GameServiceHelper
    {
        /// <summary>
        /// Object on which request will be based on, should be assigned in
        /// the game's constructor
        /// </summary>
        private static Microsoft.Xna.Framework.Game _game;

        /// <summary>
        /// Static ctor.
        /// </summary>
        static GameServiceHelper()
        {
            // Stays null until the game assigns Game; until then every lookup returns null.
            _game = null;
        }

        /// <summary>
        /// Game
        /// </summary>
        public static Microsoft.Xna.Framework.Game Game
        {
            get { return _game; }
            set { _game = value; }
        }

        /// <summary>
        /// Return service object by it's type
        /// </summary>
        /// <param name="serviceType">Service type</param>
        /// <returns></returns>
        public static object GetService(Type serviceType)
        {
            // Returns null without a game, so callers that cast and use the result fail at the
            // point of use, not here.
            if (_game != null)
            {
                return _game.Services.GetService(serviceType);
            }

            return null;
        }
    }
    
    /// <summary>
    /// Static XNA services accessor
    /// </summary>
    /// <typeparam name="T">Type of service object to get</typeparam>
    public class GameServices<T>
    {
        /// <summary>
        /// A static pointer to game
        /// </summary>
        static private Microsoft.Xna.Framework.Game _game;

        /// <summary>
        /// Initialize game
        /// </summary>
        static GameServices()
        {
            // This per-type field is never read; lookups go through GameServiceHelper.
            GameServices<T>._game = null;
        }
        
        /// <summary>
        /// Return service object
        /// </summary>
        /// <returns></returns>
        public static T GetService()
        {
            // Casts the result, so a service registered under this type with another runtime type
            // throws InvalidCastException.
            return (T)GameServiceHelper.GetService(typeof(T));
        }
    }
}
