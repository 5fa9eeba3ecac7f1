/*
 * Execute hands the spawn to a TaskRunner coroutine, DespawnTask. The coroutine waits frame by
 * frame until the definition database is initialized, then looks up the definition. It builds a
 * PowerUpInstance and registers it with PowerUpManager under the spawn's instance id, so spawns
 * that arrive before the database are delayed rather than dropped.
 */
using System.Collections;
using Svelto.IoC;
using Svelto.Command;
using Utility;

namespace CustomClasses.PowerUps
{

    internal sealed class SpawnPowerUpClientCommand : ICommand, IInjectableCommand
    {
        private SpawnPowerUpDependency _dependency;

        [Inject]
        public PowerUpManager powerUpManager { private get; set; }

        [Inject]
        public IGameObjectFactory gameobjectFactory { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as SpawnPowerUpDependency;
            return this;
        }

        public void Execute()
        {
            // Spawn data is captured now, because the coroutine may run frames later.
            TaskRunner.Instance.Run(DespawnTask(_dependency.spawnData));
        }

        private IEnumerator DespawnTask(PowerUpSpawnData spawnData)
        {
            if (!powerUpManager.definitionDatabaseInitialized)
            {
                Console.LogWarning("PowerUpManager db not initialized yet but received power up Spawn command, will await initialization.");

                // Polls at each end of frame with no time limit; the coroutine keeps waiting until
                // the flag is set.
                while (!powerUpManager.definitionDatabaseInitialized)
                {
                    yield return WaitCache.WaitForEndOfFrame();
                }
            }

            var def = powerUpManager.GetDefinition(spawnData.definitionId);
            // An unknown definition id logs an error, and nothing is built or registered.
            if (def == null)
            {
                Console.LogError(string.Format("Could not spawn power up, Power Up Definition not found: ID {0}", spawnData.definitionId));
                yield break;
            }

            var powerUpInstance = new PowerUpInstance(spawnData, def, gameobjectFactory);
            powerUpManager.RegisterPowerUp(spawnData.instanceId, powerUpInstance);
        }
    }
}
