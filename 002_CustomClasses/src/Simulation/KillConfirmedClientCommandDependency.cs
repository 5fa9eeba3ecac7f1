/*
 * Carries two player ids, the requesting one and the awarded one, as a network dependency. It
 * writes them as two bytes, requesting id first, and reads them back in the same order.
 */
using CustomClasses.ReadWrite;
using System;
using System.IO;

namespace Simulation {
    class KillConfirmedClientCommandDependency : NetworkEvents.NetworkDependency {
        public int awardedPlayerId { get; private set; }
        public int requestingPlayerId { get; private set; }

        public KillConfirmedClientCommandDependency(int _requestingPlayerId, int _awardedPlayerId) {
            awardedPlayerId = _awardedPlayerId;
            requestingPlayerId = _requestingPlayerId;
        }

        public KillConfirmedClientCommandDependency(byte[] data)
            : base(data) {
        }

        public override byte[] Serialise() {
            using (MemoryStream stream = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(stream)) {
                    // Each id is cast to one byte, so Convert.ToByte throws OverflowException for
                    // any id below 0 or above 255.
                    writer.Write(Convert.ToByte(requestingPlayerId));
                    writer.Write(Convert.ToByte(awardedPlayerId));

                    return stream.ToArray();
                }
            }
        }

        public override void Deserialise(byte[] data) {
            using (FastBinaryReader reader = new FastBinaryReader(data)) {
                // The read order must match Serialise: requesting id, then awarded id.
                requestingPlayerId = Convert.ToInt32(reader.ReadByte());
                awardedPlayerId = Convert.ToInt32(reader.ReadByte());
            }
        }
    }
}
