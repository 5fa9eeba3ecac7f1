/*
 * Client command that reports nano beam fire at a fusion tower: it takes a BeamFireDependency
 * through Inject, then Execute records any destroyed cubes in the weapon fire state and forwards
 * the whole dependency to the server as a reliable network event.
 */
using Svelto.Command;

namespace Simulation
{
    sealed class NanoBeamFireAtFusionTowerClientCommand : ICommand, IInjectableCommand
    {
        /// <summary>
        /// The "as" cast leaves _dependency null for any other dependency type; the same instance
        /// is returned so Inject and Execute can be chained.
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
        public IWeaponFireStateSync fireState { private get; set;}
       
        public void Execute()
        {
            // Damage is recorded locally only when cubes were destroyed, but the server event
            // below is sent either way.
            if (_dependency.destroyedCubes.Count > 0)
            {
                fireState.NanoDamageReportedToServer(_dependency, TargetType.FusionTower);
            }
            
            eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.NanoBeamFireAtFusionTower, _dependency,
                Riptide.MessageSendMode.Reliable);
        }
        
        BeamFireDependency _dependency;
    }
}
