/*
 * Plays a team-coloured spawn effect over a machine when it spawns or respawns, and can also play
 * a white one at any point on request. It subscribes to the spawn dispatcher when dependencies are
 * injected and unsubscribes when the framework is destroyed. Effect instances come from a shared
 * pool, so RegisterEffectPrefab must store the prefab and preallocate copies before any spawn
 * arrives. For machine spawns, the machine's renderers and widgets are hidden first and shown
 * again when the effect's completion callback runs. The spawn sound is played from the machine's
 * driving seat.
 */
using System;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Color = UnityEngine.Color;
using Console = Utility.Console;
using Object = UnityEngine.Object;

namespace Simulation
{
    public class MachineSpawnEffect : IWaitForFrameworkDestruction, IInitialize
    {
        private GameObject _effectPrefab;

        [Inject(true)] internal PlayerTeamsContainer teamsContainer { private get; set; }
        [Inject(true)] internal ZoomMode zoomMode { private get; set; }
        [Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)] internal GameObjectPool pool { private get; set; }
        [Inject(true)] internal CustomClasses.ISpawnAudio spawnAudio { private get; set; }

        public void OnDependenciesInjected()
        {
            spawnDispatcher.onSpawnedIn += HandleSpawnEffectOnInitialSpawn;
            spawnDispatcher.onRespawnedIn += HandleSpawnEffectOnRespawn;
        }

        /// <summary>
        /// On first spawn, other players' machines get no effect, but every respawn goes through
        /// the full handler.
        /// </summary>
        private void HandleSpawnEffectOnInitialSpawn(SpawnInParamaters data)
        {
            if (data.isOtherMachine)
                return;

            HandleSpawnEffectOnRespawn(data);
        }

        private void HandleSpawnEffectOnRespawn(SpawnInParamaters data)
        {
            GameObject effect = null;

            try
            {
                Rigidbody rigidbody = data.preloadedMachine.rbData[0].rigidBody;
                // Hides the machine so that it appears only when the effect finishes.
                EnableRenderers(false , data.preloadedMachine.allRenderers, data.preloadedMachine.allWidgets, data.playerId, data.machineId);
                effect = pool.Use(_effectPrefab, null, AddAutoRecycleBehaviour);
                effect.SetActive(true);
                // Centres the effect on the first rigidbody's world centre of mass.
                effect.transform.position = rigidbody.worldCenterOfMass;

                SpawnEffectController spawnEffectController = GlobalCache.GetEffect<SpawnEffectController>(effect);
                if (spawnEffectController != null)
                {
                    // Allies get particle colour 0 and enemies colour 1; team id 250 then
                    // overrides either choice with a fixed orange.
                    bool isOurTeam = data.teamId == LobbyClientUnity.GetMyTeam();

                    Color col;
                    if (isOurTeam)
                    {
                        col = TeamColourUtility.particleColours[0];
                    }
                    else
                    {
                        col = TeamColourUtility.particleColours[1];
                    }
                    if (data.teamId == 250)
                    {
                        col = new Color(0.8f, 0.4f, 0.0f);
                    }

                    // Effect size scales with the machine size, so a size of 10 gives 14.4.
                    spawnEffectController.StartSpawnEffect(data.preloadedMachine.machineInfo.MachineSize * 1.44f, col, () =>
                    {
                        // The local player's machine stays hidden while zoom mode is active.
                        if (teamsContainer.IsMe(data.playerId, TargetType.Player) && zoomMode.zoomed)
                            return;

                        EnableRenderers(true, data.preloadedMachine.allRenderers, data.preloadedMachine.allWidgets, data.playerId, data.machineId);
                    });
                }
            }
            catch (Exception ex)
            {
                Console.LogError(ex);
                // Re-enables the renderers so a failure part-way through cannot leave the machine
                // invisible.
                EnableRenderers(true, data.preloadedMachine.allRenderers, data.preloadedMachine.allWidgets, data.playerId, data.machineId);
            }

            // Runs even after a caught exception, so the sound still plays when the visual effect
            // fails.
            var drivingSeat = data.preloadedMachine.drivingSeat;
            if (drivingSeat != null)
                spawnAudio.PlaySpawnAudio(drivingSeat.gameObject, teamsContainer.IsMe(data.playerId, TargetType.Player));
        }

        /// <summary>
        /// Plays a free-standing white effect at a given position and calls onComplete when it
        /// ends; no renderers are hidden here.
        /// </summary>
        public void PlaySpawnEffect(Vector3 position, float size, Action onComplete)
        {
            GameObject effect = null;

            try
            {
                effect = pool.Use(_effectPrefab, null, AddAutoRecycleBehaviour);
                effect.SetActive(true);
                effect.transform.position = position;

                SpawnEffectController spawnEffectController =
                    GlobalCache.GetEffect<SpawnEffectController>(effect);

                spawnEffectController.StartSpawnEffect(size, Color.white, () => onComplete());
            }
            catch (Exception e)
            {
                Console.LogError(e);
            }

            // The Unity object check skips the sound when the effect was never obtained from the
            // pool.
            if (effect) spawnAudio.PlaySpawnAudio(effect, false);
        }

        /// <summary>
        /// Each renderer and widget is wrapped in its own try block, so one failing element is
        /// logged with its index and the rest are still updated.
        /// </summary>
        private void EnableRenderers(bool enabled, Renderer[] renderers, UIWidget[] widgets, int playerId, int machineId)
        {
            int numRenderers = renderers.Length;
            int numWidgets = widgets.Length;

            for (int i = 0; i < numRenderers; ++i)
            {
                var renderer = renderers[i];
                try
                {
                    renderer.enabled = enabled;
                }
                catch (Exception ex)
                {
                    Console.LogError(
                        new Exception(string.Format("Error setting enabled status of renderer {0} on {1}/{2} ", i, playerId, machineId), ex));
                }
            }

            for (int i = 0; i < numWidgets; ++i)
            {
                var widget = widgets[i];
                try
                {
                    widget.enabled = enabled;
                }
                catch (Exception ex)
                {
                    Console.LogError(new Exception(string.Format("Error setting enabled status of widget {0} ", i), ex));
                }
            }
        }

        /// <summary>
        /// Must be called before any spawn, because the handlers and PlaySpawnEffect draw instances
        /// of this prefab from the pool.
        /// </summary>
        internal void RegisterEffectPrefab(GameObject spawnEffectPrefab)
        {
            _effectPrefab = spawnEffectPrefab;

            int prealloc = 6;

            if (WorldSwitching.IsMultiplayer())
            {
                if (GameModeUtil.HasRespawns(WorldSwitching.GetGameModeType()))
                {
                    // increased this just in case of the complicated case when 
                    // a player is spawning (using this) but a death effect is still playing (also using this...)
                    prealloc = 10;
                }
                else
                {
                    prealloc = 6;
                }
            }
            
            pool.Preallocate(_effectPrefab, prealloc, AddAutoRecycleBehaviour);
        }

        /// <summary>
        /// Passed to the pool for both Use and Preallocate; it leaves the instance inactive and
        /// attaches an AutoRecycleBehaviour that knows which pool to return it to.
        /// </summary>
        private void AddAutoRecycleBehaviour(GameObject go)
        {
            go.SetActive(false);
            var autoRecycleBehaviour = go.AddComponent<AutoRecycleBehaviour>();
            autoRecycleBehaviour.SetPool(pool);
        }

        /// <summary>
        /// Removes exactly the two handlers added in OnDependenciesInjected.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            spawnDispatcher.onSpawnedIn -= HandleSpawnEffectOnInitialSpawn;
            spawnDispatcher.onRespawnedIn -= HandleSpawnEffectOnRespawn;
        }
    }
}
