// Stand-in for XNA's Xbox LIVE parts (Microsoft.Xna.Framework.Net gamers and packets), which MonoGame
// lacks; not rebuilt: packets only travel between the gamers of one in-process session.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Every packet arrives, in the order sent, whatever the option.
    /// </summary>
    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder
    }

    /// <summary>
    /// This machine, or another machine whose gamers a test plays.
    /// </summary>
    public sealed class NetworkMachine
    {
        internal static readonly NetworkMachine Local = new NetworkMachine();

        internal NetworkMachine()
        {
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>
        /// Takes what was written and empties the writer, as a send does.
        /// </summary>
        internal byte[] TakeData()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        internal void SetData(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    internal sealed class Packet
    {
        public NetworkGamer Sender;
        public NetworkGamer Recipient;
        public byte[] Data;
    }

    /// <summary>
    /// A gamer in a session. There is no voice here and no delay between the session's gamers.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        private NetworkSession _session;
        private byte _id;
        private NetworkMachine _machine;
        private bool _isPrivateSlot;

        /// <summary>
        /// Packets delivered to this gamer and not yet read.
        /// </summary>
        internal readonly Queue<Packet> Inbox = new Queue<Packet>();

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, NetworkMachine machine, bool isPrivateSlot)
            : base(gamertag)
        {
            _session = session;
            _id = id;
            _machine = machine;
            _isPrivateSlot = isPrivateSlot;
        }

        public byte Id
        {
            get { return _id; }
        }

        public NetworkSession Session
        {
            get { return _session; }
        }

        public NetworkMachine Machine
        {
            get { return _machine; }
        }

        public bool IsLocal
        {
            get { return _machine == NetworkMachine.Local; }
        }

        public bool IsHost
        {
            get { return _session.Host == this; }
        }

        public bool HasLeftSession { get; internal set; }

        public bool IsReady { get; set; }

        public bool IsPrivateSlot
        {
            get { return _isPrivateSlot; }
        }

        public bool HasVoice
        {
            get { return false; }
        }

        public bool IsTalking
        {
            get { return false; }
        }

        public bool IsMutedByLocalUser
        {
            get { return false; }
        }

        public TimeSpan RoundtripTime
        {
            get { return TimeSpan.Zero; }
        }
    }

    /// <summary>
    /// A gamer of this machine in a session, playing as a signed-in profile.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        private SignedInGamer _signedInGamer;

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer, bool isPrivateSlot)
            : base(session, id, signedInGamer.Gamertag, NetworkMachine.Local, isPrivateSlot)
        {
            _signedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer
        {
            get { return _signedInGamer; }
        }

        public bool IsDataAvailable
        {
            get { return Inbox.Count > 0; }
        }

        /// <summary>
        /// Takes the written packet (the writer is emptied); it reaches the recipient on the
        /// session's next Update.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (recipient == null)
            {
                throw new ArgumentNullException("recipient");
            }
            if (IsDisposed || HasLeftSession)
            {
                throw new ObjectDisposedException("LocalNetworkGamer");
            }
            if (recipient.Session != Session || recipient.HasLeftSession)
            {
                throw new ArgumentException("The recipient is not in this session.", "recipient");
            }
            Session.Transmit(this, recipient, data.TakeData());
        }

        /// <summary>
        /// Reads the oldest packet delivered to this gamer into data; returns its length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (Inbox.Count == 0)
            {
                throw new InvalidOperationException("No data is available.");
            }
            Packet packet = Inbox.Dequeue();
            data.SetData(packet.Data);
            sender = packet.Sender;
            return packet.Data.Length;
        }
    }
}
