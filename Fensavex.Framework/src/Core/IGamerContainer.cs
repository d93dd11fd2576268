using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Routines intended to support access to called management
    /// of users, including GamerData and player index.
    /// </summary>
    public interface IGamerContainer
    {
        /// <summary>
        /// Check if gamer is signed in
        /// </summary>
        /// <param name="gamer">Gamer</param>
        /// <returns>True if signed in, i.e. defined with valid GamerData</returns>
        bool IsSignedInGamer(Gamer gamer);

        /// <summary>
        /// Check if gamer is signed in by gamertag
        /// </summary>
        /// <param name="gamertag">Gamer's tag</param>
        /// <returns>True if signed in, i.e. defined with valid GamerData</returns>
        bool IsSignedInGamer(String gamertag);

        /// <summary>
        /// Check if gamer is signed in by index
        /// </summary>
        /// <param name="playerIndex">The index of the gamer</param>
        /// <returns>True if signed in, i.e. defined with valid GamerData</returns>
        bool IsSignedInGamer(PlayerIndex playerIndex);

        /// <summary>
        /// Check if gamer is local
        /// </summary>
        /// <param name="gamer">Gamer</param>
        /// <returns>True if gamer is local player</returns>
        bool IsLocalGamer(Gamer gamer);

        /// <summary>
        /// Check if gamer is remote
        /// </summary>
        /// <param name="gamer">Gamer</param>
        /// <returns>True if gamer is remote/network player</returns>
        bool IsRemoteGamer(Gamer gamer);

        /// <summary>
        /// Return number of signed in gamers
        /// </summary>
        /// <returns>Number of signed in gamers</returns>
        int GetSignedInGamerCount();

        /// <summary>
        /// Return signed in gamer data by gamertag
        /// </summary>
        /// <param name="gamertag">Gamertag</param>
        /// <returns>GamerData</returns>
        GamerData GetSignedInGamer(String gamertag);

        /// <summary>
        /// Return signed in gamer data by gamertag
        /// </summary>
        /// <param name="playerIndex">Gamer index</param>
        /// <returns>GamerData</returns>
        GamerData GetSignedInGamer(PlayerIndex playerIndex);

        /// <summary>
        /// Return network gamer data by gamertag
        /// </summary>
        /// <param name="gamertag">Gamertag to search</param>
        /// <returns>Gamer data, null if tag is not defined</returns>
        GamerData GetNetworkGamer(String gamertag);
    }
}
