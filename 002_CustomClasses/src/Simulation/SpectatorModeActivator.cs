using System;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Switches to spectator mode when the local robot is killed, following the killer (or
    /// self-destructs, following itself), and back when it respawns. Listeners get the killer id
    /// and whether spectator mode is on.
    /// </summary>
    internal class SpectatorModeActivator : ISpectatorModeActivator, IInitialize, IWaitForFrameworkDestruction
    {
        [Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
        [Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject(true)] internal SpectateTarget spectateTarget { private get; set; }

        readonly List<Action<int, bool>> _listeners = new List<Action<int, bool>>();

        bool _isSpectating;

        public void Register(Action<int, bool> onActivate)
        {
            _listeners.Add(onActivate);
        }

        public void Unregister(Action<int, bool> onActivate)
        {
            _listeners.Remove(onActivate);
        }

        public void OnDependenciesInjected()
        {
            destructionReporter.OnMachineKilled += HandleOnMachineKilled;
            destructionReporter.OnLocalPlayerSelfDestructs += HandleOnLocalPlayerSelfDestructs;
            spawnDispatcher.onRespawnedIn += HandleOnRespawnedIn;
        }

        public void OnFrameworkDestroyed()
        {
            destructionReporter.OnMachineKilled -= HandleOnMachineKilled;
            destructionReporter.OnLocalPlayerSelfDestructs -= HandleOnLocalPlayerSelfDestructs;
            spawnDispatcher.onRespawnedIn -= HandleOnRespawnedIn;
        }

        void HandleOnLocalPlayerSelfDestructs()
        {
            HandleOnMachineKilled(playerTeamsContainer.localPlayerId, playerTeamsContainer.localPlayerId);
        }

        protected virtual void HandleOnMachineKilled(int ownerId, int shooterId)
        {
            if (!playerTeamsContainer.IsMe(ownerId, TargetType.Player))
                return;

            spectateTarget.SetTarget(shooterId);
            SetSpectating(shooterId, true);
        }

        protected virtual void HandleOnRespawnedIn(SpawnInParamaters data)
        {
            if (!_isSpectating || !playerTeamsContainer.IsMe(data.playerId, TargetType.Player))
                return;

            spectateTarget.SetTarget(data.playerId);
            SetSpectating(-1, false);
        }

        protected void SetSpectating(int killerId, bool enabled)
        {
            _isSpectating = enabled;
            // A copy, so a listener may unregister itself while being called.
            Action<int, bool>[] listeners = _listeners.ToArray();
            for (int i = 0; i < listeners.Length; i++)
                listeners[i](killerId, enabled);
        }
    }
}
