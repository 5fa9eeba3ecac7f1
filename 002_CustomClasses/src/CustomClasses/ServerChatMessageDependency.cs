/*
 * Network payload carrying a server chat message and an optional sender name.
 */
namespace CustomClasses
{
    using CustomClasses.ReadWrite;

    internal sealed class ServerChatMessageDependency : NetworkEvents.NetworkDependency
    {
        public string _sender;
        public string _message;

        public ServerChatMessageDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            // Reads the message first, then a flag saying whether a sender name follows; without
            // one the sender is set to an empty string, so after this call _sender is never null.
            using (var reader = new FastBinaryReader(data))
            {
                _message = reader.ReadStringUInt16Length();
                var hasSender = reader.ReadBoolean();
                if (hasSender)
                {
                    _sender = reader.ReadStringUInt16Length();
                }
                else
                {
                    _sender = string.Empty;
                }
            }
        }
    }
}
