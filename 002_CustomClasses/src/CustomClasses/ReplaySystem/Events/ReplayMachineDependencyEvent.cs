/*
 * Obsolete replay event that replays a raw machine-data blob: Play hands the bytes to the injected
 * MachineSyncClient, and the blob is stored as a 16-bit length followed by the bytes.
 */
using System;
using System.IO;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [Obsolete("Use ReplayRecorder.RecordRemotePlayerMotion instead")]
    internal class ReplayMachineDependencyEvent : ReplayEvent
    {
        [Inject(true)]
        private MachineSyncClient  machineSyncClient { get; set; }

        private byte[] _dependencyData;

        /// <summary>
        /// Leaves _dependencyData null until Deserialize fills it.
        /// </summary>
        public ReplayMachineDependencyEvent() { }

        public ReplayMachineDependencyEvent(byte[] dependencyData)
        {
            _dependencyData = dependencyData;
        }

        public override void Play()
        {
            machineSyncClient.ReceiveIndividualMachineDataFromServer(_dependencyData);
        }

        protected override void Serialize(BinaryWriter writer)
        {
            // The length is cast to ushort, so only blobs of at most 65535 bytes are read back
            // whole. For example, a 3-byte blob takes 5 bytes: 2 of length, then 3 of data.
            writer.Write((ushort)_dependencyData.Length);
            for (int i = 0; i < _dependencyData.Length; i++)
            {
                writer.Write(_dependencyData[i]);
            }
        }

        protected override void Deserialize(BinaryReader reader)
        {
            _dependencyData = new byte[reader.ReadUInt16()];
            for (int i = 0; i < _dependencyData.Length; i++)
            {
                _dependencyData[i] = reader.ReadByte();
            }
        }
    }
}
