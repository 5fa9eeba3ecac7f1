/*
 * Holds one damage simulator weapon preset as public fields with defaults and has no logic.
 */
using System.Runtime.CompilerServices;

namespace CustomClasses.DamageSimulator
{
    public class DamageSimulatorPreset
    {
        public float EffectOnBarrierProtection = 0;
        public float EffectOnResistivity = 0;
        public string DisplayName = "T10 SMG";
        public int Damage = 4891;
        public float Electronivity = 1.25f;

    }
}
