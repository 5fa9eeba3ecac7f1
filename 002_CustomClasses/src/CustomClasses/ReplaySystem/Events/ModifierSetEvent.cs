/*
 * Replay event that sets a player's modifier on playback by handing the stored player id, modifier
 * id, name and value to the injected PlayerModifierContainer.
 */
using System.IO;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(8)]
    internal class ModifierSetEvent : ReplayEvent
    {
        [Inject(true)]
        private PlayerModifierContainer modifierContainer { get; set; }

        private int _playerId;
        private int _modifierId;
        private string _referenceName;
        private float _value;

        public ModifierSetEvent(int playerId, int modifierId, string modifierName, float value)
        {
            this._playerId      = playerId;
            this._modifierId    = modifierId;
            this._referenceName = modifierName;
            this._value         = value;
        }

        public override void Play()
        {
            modifierContainer.SetModifier(_playerId, _modifierId, _referenceName, _value);
        }

        /// <summary>
        /// Field order must match Serialize exactly, since the fields are read back by position
        /// alone. The order is a byte player id (0 to 255), a 4-byte Int32 modifier id, the name
        /// via the byte-length string helpers, then a 4-byte float value.
        /// </summary>
        protected override void Deserialize(BinaryReader reader)
        {
            _playerId       = reader.ReadByte();
            _modifierId     = reader.ReadInt32();
            _referenceName  = reader.ReadStringByteLength();
            _value          = reader.ReadSingle();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)_playerId);
            writer.Write(_modifierId);
            writer.WriteStringByteLength(_referenceName);
            writer.Write(_value);
        }
    }
}
