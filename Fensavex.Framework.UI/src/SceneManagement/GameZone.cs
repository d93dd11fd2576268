/*
 * Marked Flags, with None as zero and the zones numbered one to seven in order.
 */
using System;

namespace Fensavex.Framework.UI.SceneManagement
{
    [Flags]
    public enum GameZone
    {
        None = 0,
        Splash = 1,
        MainMenu = 2,
        Singleplayer = 3,
        Multiplayer = 4,
        HelpAndOptions = 5,
        InGame = 6,
        CommunityZone = 7
    }
}
