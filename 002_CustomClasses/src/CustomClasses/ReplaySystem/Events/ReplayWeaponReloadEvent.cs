/*
 * Replay event for a weapon reload. It stores the refire period and weapon category. On playback
 * only plasma cannon reloads have an effect, starting the charge sounds through the injected
 * PlasmaCannonAudio with the stored refire period.
 */
using System.IO;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(6)]
    internal class ReplayWeaponReloadEvent : ReplayEvent
    {
        [Inject(true)]
        private PlasmaCannonAudio  plasmaAudio { get; set; }

        internal float refirePeriod { get; private set; }
        internal WeaponCategory reloadedWeaponCategory { get; private set; }

        public ReplayWeaponReloadEvent(float refirePeriod, WeaponCategory reloadedWeaponType)
        {
            this.refirePeriod = refirePeriod;
            this.reloadedWeaponCategory = reloadedWeaponType;
        }

        public override void Play()
        {
            // Other categories are recorded and read back but play nothing here.
            if (reloadedWeaponCategory == WeaponCategory.PlasmaCannon)
            {
                plasmaAudio.PlayChargeSound(refirePeriod, PlasmaCannonStatic.ChargeLoopSound, PlasmaCannonStatic.ChargeFinishedSound);
            }
        }

        protected override void Deserialize(BinaryReader reader)
        {
            refirePeriod = reader.ReadSingle();
            // The category is stored as one byte after the 4-byte refire period, so enum values
            // must fit 0 to 255.
            reloadedWeaponCategory = (WeaponCategory)reader.ReadByte();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write(refirePeriod);
            writer.Write((byte)reloadedWeaponCategory);
        }
    }
}
