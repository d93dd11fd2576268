/*
 * Round-trips values through Serializer: Serialize appends one object at a time to a BinaryWriter,
 * and Deserialize reads the whole stream back as an object array in write order. The registrar
 * from the shared TypeInfoStorage.Instance decides which types can be written and which formatter
 * handles each one. One test builds its own storage from an inline type list to pin the
 * formatters. Players are written by ID and resolved through the player container on read, so the
 * test player is added first and removed afterwards.
 */
using System;
using System.Collections;
using System.IO;
using Fensavex.Framework.Achievements;
using Fensavex.Framework.Animation;
using Fensavex.Framework.GameLogic;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;
using Fensavex.Framework.Serialization;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class SerializationTests
    {
        private readonly GameFixture _game;

        public SerializationTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Writes the objects back to back with the registrar the program loaded from
        /// data\typeregistrar.xml and reads them back.
        /// </summary>
        private static object[] RoundTrip(params object[] objects)
        {
            // One serializer both writes and reads, so both sides use the same registrar.
            Serializer serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (object obj in objects)
            {
                serializer.Serialize(obj, writer);
            }
            // Rewinding is required; otherwise the reader starts at the end, which reads like an
            // empty stream.
            stream.Position = 0;
            // The result has one element per object written.
            return serializer.Deserialize(new BinaryReader(stream));
        }

        [Fact]
        public void RegisteredTypesAreWrittenAndReadBackEqual()
        {
            DateTime date = new DateTime(2009, 11, 5, 20, 15, 30);
            Guid guid = Guid.NewGuid();
            // The values cover each integral width with values outside narrower ranges
            // (4000000000u does not fit an int, -5000000000L does not fit a uint). They also
            // include fractions that are exact in binary, a decimal, text, a date, a Guid and an
            // enum.
            object[] simple = { true, (byte)200, (sbyte)-5, (short)-300, (ushort)60000, -70000, 4000000000u,
                -5000000000L, 9000000000000000000UL, 1.5f, 2.25, 3.75m, "text", date, guid, GameHolderEvent.CreateGame };
            // The array binds to params, so its 16 elements are written separately.
            object[] read = RoundTrip(simple);
            // Boxed Equals also compares types, so (short)-300 coming back as an int would fail.
            Assert.Equal(simple, read);

            // The 2 by 3 shape of the rectangular array must survive, not only its six values.
            int[,] grid = { { 1, 2, 3 }, { 4, 5, 6 } };
            ArrayList list = new ArrayList { 7, "seven", null };
            // A null value and a byte[] value check nested values inside a Hashtable.
            Hashtable table = new Hashtable { { "a", 1 }, { 2, null }, { "bytes", new byte[] { 9, 8 } } };
            NetworkEventPacket packet = new NetworkEventPacket(NetworkEvent.NetworkPlayerRulesReady, new NetworkPlayerRulesReadyArgs("Player1", true));
            UserAchievement achievement = new UserAchievement(12, date);
            // Seven separate objects are written, covering string[], a 2D array, object[],
            // ArrayList, Hashtable, a network packet and an achievement.
            read = RoundTrip(new[] { "x", null, "z" }, grid, new object[] { 1, null, "two" }, list, table, packet, achievement);

            Assert.Equal(new[] { "x", null, "z" }, (string[])read[0]);
            Assert.Equal(grid, (int[,])read[1]);
            Assert.Equal(new object[] { 1, null, "two" }, (object[])read[2]);
            Assert.Equal(list, (ArrayList)read[3]);
            Hashtable readTable = (Hashtable)read[4];
            Assert.Equal(3, readTable.Count);
            Assert.Equal(1, readTable["a"]);
            Assert.True(readTable.ContainsKey(2) && readTable[2] == null);
            Assert.Equal(new byte[] { 9, 8 }, (byte[])readTable["bytes"]);
            NetworkEventPacket readPacket = (NetworkEventPacket)read[5];
            // Same, not Equal: the event ID read back resolves to the existing EventID instance.
            Assert.Same(NetworkEvent.NetworkPlayerRulesReady, readPacket.ID);
            NetworkPlayerRulesReadyArgs readArgs = (NetworkPlayerRulesReadyArgs)readPacket.Args;
            Assert.Equal("Player1", readArgs.GamerTag);
            Assert.True(readArgs.LobbyReady);
            UserAchievement readAchievement = (UserAchievement)read[6];
            Assert.Equal(12u, readAchievement.AchievementID);
            Assert.Equal(date, readAchievement.DateAwarded);
        }

        [Fact]
        public void PlayerIsWrittenAsItsIDAndReadBackFromThePlayerContainer()
        {
            IPlayerContainer players = _game.Service<IPlayerContainer>();
            // The simulated remote session supplies a Host gamer to build the remote player from.
            NetworkSession session = NetworkSession.SimulateRemoteSession(NetworkSessionType.SystemLink, "RemoteHost", 4, null);
            // The ID comes from the container, and the player is added, so the reader can resolve
            // it.
            LobbyRemoteNetworkPlayer player = new LobbyRemoteNetworkPlayer(players.CreatePlayerID(), session.Host);
            players.Add(player);
            try
            {
                object[] read = RoundTrip(player, new ArrayList { player });
                // Same shows that reading looks up the container's instance, at the top level and
                // inside an ArrayList alike.
                Assert.Same(player, read[0]);
                Assert.Same(player, ((ArrayList)read[1])[0]);
            }
            finally
            {
                // The player is removed and the session disposed so the shared fixture is not left
                // holding them.
                players.Remove(player);
                session.Dispose();
            }
        }

        [Fact]
        public void ArraysNestedInArrayListAndObjectArrayRoundTrip()
        {
            // Arrays nested inside an ArrayList and an object[] must keep their element types,
            // int[] and string[].
            object[] read = RoundTrip(new ArrayList { new[] { 1, 2 }, "b" }, new object[] { new[] { "x" }, 3 });

            ArrayList list = (ArrayList)read[0];
            Assert.Equal(new[] { 1, 2 }, (int[])list[0]);
            Assert.Equal("b", list[1]);
            object[] array = (object[])read[1];
            Assert.Equal(new[] { "x" }, (string[])array[0]);
            Assert.Equal(3, array[1]);
        }

        /// <summary>Marked with the framework's own attribute, so it is not written.</summary>
        [Serializable]
        public class Marked
        {
            public int Kept;
            [Fensavex.Framework.Serialization.NonSerialized]
            public string Skipped;
        }

        [Fact]
        public void EnumsInAnArrayListComeBackAsEnumsAndMarkedFieldsAreNotWritten()
        {
            // A private storage keeps these registrations away from Instance. Marked is named in
            // nested-type form with its assembly name.
            TypeInfoStorage storage = new TypeInfoStorage();
            storage.LoadRegisteredTypes("<types><type name='System.Collections.ArrayList' formatter='Fensavex.Framework.Serialization.ArrayListFormatter'/>" +
                "<type name='Fensavex.Framework.Animation.AnimationFrameType' formatter='Fensavex.Framework.Serialization.SimpleTypesFormatter'/>" +
                "<type name='System.Int32' formatter='Fensavex.Framework.Serialization.SimpleTypesFormatter'/>" +
                "<type name='System.String' formatter='Fensavex.Framework.Serialization.SimpleTypesFormatter'/>" +
                "<type name='Fensavex.Tests.SerializationTests+Marked, Fensavex.Tests' formatter='Fensavex.Framework.Serialization.ComplexTypeFormatter'/></types>");
            Serializer serializer = new Serializer(storage.TypeRegistrar);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The enum inside an ArrayList must come back as AnimationFrameType, not as its
            // underlying number.
            serializer.Serialize(new ArrayList { AnimationFrameType.Stop }, writer);
            serializer.Serialize(new Marked { Kept = 5, Skipped = "no" }, writer);
            stream.Position = 0;
            object[] read = serializer.Deserialize(new BinaryReader(stream));

            Assert.Equal(AnimationFrameType.Stop, ((ArrayList)read[0])[0]);
            Marked marked = (Marked)read[1];
            Assert.Equal(5, marked.Kept);
            // Skipped reads back as its default, null, because it was not written.
            Assert.Null(marked.Skipped);
        }

        [Fact]
        public void UnregisteredTypesAndUnknownIDsAreRejectedAndAnEmptyStreamReadsAsNull()
        {
            Serializer serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // Uri is not registered. ThrowsAny is used because the exception type is not pinned.
            Assert.ThrowsAny<Exception>(() => serializer.Serialize(new Uri("http://localhost/"), writer));
            // Null is refused with ArgumentNullException rather than written.
            Assert.Throws<ArgumentNullException>(() => serializer.Serialize(null, writer));
            // An empty stream gives null, not an empty array.
            Assert.Null(serializer.Deserialize(new BinaryReader(new MemoryStream())));

            // Hand-written bytes put a false and then int.MaxValue where the reader expects a type
            // ID, an ID that no registered type uses.
            writer.Write(false);
            writer.Write(int.MaxValue);
            stream.Position = 0;
            Assert.ThrowsAny<Exception>(() => serializer.Deserialize(new BinaryReader(stream)));
        }
    }
}
