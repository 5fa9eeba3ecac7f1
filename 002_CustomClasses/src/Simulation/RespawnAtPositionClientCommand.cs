/*
 * Client command that starts respawning the local machine at the spawn point it is given. Inject
 * must run before Execute so the dependency is set.
 */
using Fabric;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Simulation
{
    sealed class RespawnAtPositionClientCommand : ICommand, IInjectableCommand
    {
        SpawnPointDependency _dependency;

        #region Injections

        [Inject(true)] internal MachineRespawner machineRespawner { private get; set; }

        #endregion

        public ICommand Inject<T>(T dependency)
        {
            // A dependency of any other type leaves the field null, and that null is then passed
            // on to StartRespawn.
            _dependency = dependency as SpawnPointDependency;
            return this;
        }

        public void Execute()
        {
            machineRespawner.StartRespawn(_dependency, true);
        }
    }
}
