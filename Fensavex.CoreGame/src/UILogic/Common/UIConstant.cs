using Fensavex.Framework.Core;

namespace Fensavex.Game.Poker.UILogic.Common
{
    public static class UIConstant
    {
        /// <summary>
        /// Random channel of the UI, apart from the default channel 0.
        /// </summary>
        public static readonly ChannelID UIRandomChannel = new ChannelID(1);
    }
}
