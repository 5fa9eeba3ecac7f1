/*
 * When the injected owner id is the local player, signals that this player is ready to respawn
 * through the spawn dispatcher; for any other player it does nothing.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class AllowRespawnClientCommand : ICommand, IInjectableCommand
    {
        internal PlayerIdDependency _dependency;

        [Inject(true)]
        internal PlayerTeamsContainer teamsContainer { private get; set; }

        [Inject(true)]
        internal MachineSpawnDispatcher spawnDispatcher { private get; set; }

        /// <summary>
        /// The `as` cast leaves `_dependency` null for any other dependency type; returning the
        /// command itself lets Inject and Execute be chained.
        /// </summary>
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerIdDependency;

            return this;
        }

        public void Execute()
        {
            if (teamsContainer.IsMe(_dependency.owner, TargetType.Player))
            {
                spawnDispatcher.RaiseLocalPlayerReadyToRespawn(_dependency.owner);
            }
        }
    }
}
