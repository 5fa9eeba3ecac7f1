/*
 * Network dependency that carries the lobby countdown state, read from the first byte of its data.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    sealed class LobbyCountdownStateDependency : NetworkEvents.NetworkDependency
    {
        internal LobbyCountdownStateEnum _state;

        public LobbyCountdownStateDependency(byte[] data) : base(data) { }
        
        public override void Deserialise(byte[] data)
        {
            using (var r = new FastBinaryReader(data))
            {
                // Any byte value casts to the enum; GetText shows values it does not list as "?".
                _state = (LobbyCountdownStateEnum) r.ReadByte();
            }
        }
    }
}
