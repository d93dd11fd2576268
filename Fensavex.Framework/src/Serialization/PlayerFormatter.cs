/*
 * Serializes a player as its integer ID alone. On reading, it resolves that ID through the player
 * container fetched when the formatter was built, so the reading side must hold a player with the
 * same ID.
 */
using System.IO;
using Fensavex.Framework.Players;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Serialization
{
    public class PlayerFormatter : BaseFormatter
    {
        public PlayerFormatter() : base()
        {
            _playerContainer = GameServices<IPlayerContainer>.GetService();
        }

        public override void WriteObjectData(object obj, BinaryWriter writer)
        {
            IPlayer player = (IPlayer)obj;
            writer.Write(player.ID);
        }

        public override object ReadObjectData(BinaryReader reader)
        {
            int playerID = reader.ReadInt32();
            return _playerContainer.FindPlayerByID(playerID);
        }

        private IPlayerContainer _playerContainer = null;
    }
}
