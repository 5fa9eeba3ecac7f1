using System.IO;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using Svelto.IoC;

namespace NetworkEvents
{
    /// <summary>
    /// A network event as the client got it (or sent it), played back into the event manager as
    /// if it had just arrived.
    /// </summary>
    [ReplayEventDescriptor(ReplayEventIds.NETWORK_EVENT)]
    internal sealed class ReplayNetworkEvent : ReplayEvent
    {
        [Inject(true)] private INetworkEventManagerClient networkEventManager { get; set; }

        NetworkEvent _type;
        int _senderId;
        byte[] _data;

        public ReplayNetworkEvent()
        {
        }

        public ReplayNetworkEvent(NetworkEvent type, int senderId, byte[] data)
        {
            _type = type;
            _senderId = senderId;
            _data = data;
        }

        /// <summary>
        /// Sent events are recorded only when the client also handles them itself. A switch request
        /// is not: the server's answer, recorded as it arrives, carries the switch.
        /// </summary>
        public static bool RecordOnSend(NetworkEvent type)
        {
            return type == NetworkEvent.EnemySpotted;
        }

        /// <summary>
        /// Received events left out of recordings: the game time is recorded by its own event,
        /// pings would answer a server that is not there, and a multi message's parts are
        /// recorded one by one as they are received.
        /// </summary>
        public static bool IsBlacklisted(NetworkEvent type)
        {
            switch (type)
            {
                case NetworkEvent.SyncGameTime:
                case NetworkEvent.PingReceived:
                case NetworkEvent.OnPingRequestAck:
                case NetworkEvent.MultiMessage:
                    return true;
            }
            return false;
        }

        public override void Play()
        {
            networkEventManager.ReceiveEvent<int>(_type, _senderId, _data);
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write((ushort)_type);
            writer.Write(_senderId);
            writer.Write(_data.Length);
            writer.Write(_data);
        }

        protected override void Deserialize(BinaryReader reader)
        {
            _type = (NetworkEvent)reader.ReadUInt16();
            _senderId = reader.ReadInt32();
            _data = reader.ReadBytes(reader.ReadInt32());
        }
    }
}
