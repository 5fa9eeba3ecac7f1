/*
 * Registers a remote machine that is already in play, using the existing-machine dependency that
 * Inject stores. Execute passes its owner, team, damaged-cube map, pose, name and kill count to
 * the shared base registration.
 */
using Simulation;
using Svelto.Command;
using UnityEngine;

namespace Simulation
{
    sealed class RegisterExistingMachineClientCommand : RegisterMachineClientCommandBase, ICommand, IInjectableCommand
    {
        ExistingMachineDefinitionDependency _dependency;
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as ExistingMachineDefinitionDependency;
            return this;
        }
        public void Execute()
        {
            // Null is passed as the centre of mass, so the spawn placement for machine 0 receives
            // no centre of mass from this command.
            Register(
                _dependency.owner,
                _dependency.teamId,
                _dependency.damagedCubes,
                _dependency.position,
                _dependency.rotation,
                null,
                _dependency.playerName,
                _dependency.killCount
            );
        }
    }
}
