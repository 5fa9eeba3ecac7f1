/*
 * Declares the sealed Unity context bound to MainDamageSimulator; its constructor does nothing.
 */
using Svelto.IoC;

namespace CustomClasses.DamageSimulator
{
    sealed class DamageSimulatorContext : UnityContext<MainDamageSimulator>
    {
        public DamageSimulatorContext()
        {

        }
    }


}
