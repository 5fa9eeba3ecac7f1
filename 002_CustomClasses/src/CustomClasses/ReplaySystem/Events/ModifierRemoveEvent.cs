/*
 * Replay event that removes a named modifier from a player: Play passes the stored player id and
 * name to the injected PlayerModifierContainer.
 */
using System.IO;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(9)]
    internal class ModifierRemoveEvent : ReplayEvent
    {
        [Inject(true)]
        private PlayerModifierContainer modifierContainer { get; set; }

        private int _playerId;
        private string _referenceName;

        public ModifierRemoveEvent(int playerId, string modifierName)
        {
            this._playerId = playerId;
            this._referenceName = modifierName;
        }

        public override void Play()
        {
            modifierContainer.RemoveModifier(_playerId, _referenceName);
        }

        protected override void Deserialize(BinaryReader reader)
        {
            // Reads must mirror Serialize field for field. The player id comes first as one byte,
            // so ids above 255 do not round-trip. The name follows through the paired byte-length
            // string helpers.
            _playerId = reader.ReadByte();
            _referenceName = reader.ReadStringByteLength();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)_playerId);
            writer.WriteStringByteLength(_referenceName);
        }
    }
}
