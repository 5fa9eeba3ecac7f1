/*
 * Command for nano beam fire at players: Inject stores the BeamFireDependency, and Execute records
 * destroyed and healed cubes separately in the fire state, each only when its list is non-empty,
 * then always sends the dependency to the server as a reliable NanoBeamFire event.
 */
using Svelto.Command;

namespace Simulation
{
    sealed class NanoBeamFireCommand : ICommand, IInjectableCommand
    {
        /// <summary>
        /// The "as" cast gives null for a dependency that is not a BeamFireDependency; the command
        /// itself is returned for chaining.
        /// </summary>
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as BeamFireDependency;
            return this;
        }
        
        [Svelto.IoC.Inject(optional = true)]
        public INetworkEventManagerClient eventManagerClient { private get; set; }
        [Svelto.IoC.Inject(optional = true)]
        public NetworkMachineManager machineManager { private get; set; }
        [Svelto.IoC.Inject(optional = true)]
        public IWeaponFireStateSync fireState { private get; set; }
       
        public void Execute()
        {
            if (_dependency.destroyedCubes.Count > 0)
            {
                fireState.NanoDamageReportedToServer(_dependency, TargetType.Player);
            }
            
            // Damage and heal are independent checks, so one shot can report both.
            if (_dependency.healedCubes.Count > 0)
            {
                fireState.NanoHealReportedToServer(_dependency, TargetType.Player);
            }
            
            eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.NanoBeamFire, _dependency,
                Riptide.MessageSendMode.Reliable);
        }
        
        BeamFireDependency _dependency;
    }
}
