/*
 * Registers a newly spawned remote machine from a MachineDefinitionDependency stored by Inject.
 * Execute passes its spawn pose, centre of mass, name and kills to the shared base registration.
 */
using Simulation;
using Svelto.Command;
using UnityEngine;

namespace Simulation
{
    sealed class RegisterMachineClientCommand : RegisterMachineClientCommandBase, ICommand, IInjectableCommand
    {
        MachineDefinitionDependency _dependency;
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as MachineDefinitionDependency;
            return this;
        }
        public void Execute()
        {
            // Null is passed for the damage map, unlike the existing-machine command, which passes
            // its damaged cubes.
            Register(_dependency.owner, _dependency.teamId, null, _dependency.spawnPosition, _dependency.spawnRotation, _dependency.centreOfMass, _dependency.playerName, _dependency.killCount);
        }
    }
}
