/*
 * Plays a voiceover when a fusion tower on the local player's team takes damage, throttled per
 * tower. At framework initialization it seeds a last-played time of zero for each of the four
 * tower events and subscribes to tower damage, and it unsubscribes when the framework is
 * destroyed. It accepts no components, so Add and Remove do nothing.
 */
using System.Collections.Generic;
using Framework.ES;
using Svelto.Command;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

namespace Simulation
{
    sealed class FusionTowerUnderAttackVoiceoverEngine : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IEngine
    {
        [Inject(true)]
        public DestructionReporter destructionReporter { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer teamsContainer { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        const float TIME_WITHOUT_REPLAY = 30f;

        /// <summary>
        /// Keyed by the int value of the voiceover event, not by tower id.
        /// </summary>
        Dictionary<int, float> _lastVOTime = new Dictionary<int, float>();

        public System.Type[] AcceptedComponents()
        {
            return new System.Type[0];
        }

        public void Add(IComponent component)
        { }

        public void Remove(IComponent component)
        { }

        public void OnFrameworkInitialized()
        {
            var numTowers = 4;
            for (var towerId = 0; towerId < numTowers; towerId++)
            {
                _lastVOTime[(int)GetVOEvent(towerId)] = 0.0f;
            }
            destructionReporter.OnFusionTowerCubesDamaged += HandleOnFusionTowerDamaged;
        }

        public void OnFrameworkDestroyed()
        {
            destructionReporter.OnFusionTowerCubesDamaged -= HandleOnFusionTowerDamaged;
        }

        void HandleOnFusionTowerDamaged(int shooterId, int towerId, FasterList<InstantiatedCube> damagedCubes)
        {
            // A shooter id of -1 produces no voiceover.
            if (shooterId == -1)
                return;

            if (teamsContainer.IsOnMyTeam(TargetType.FusionTower, towerId))
            {
                PlayEvent(GetVOEvent(towerId));
            }
        }

        AudioFabricGameEvents GetVOEvent(int towerId)
        {
            AudioFabricGameEvents audioEvent = AudioFabricGameEvents.TFTUnderAttackVO;
            // For example, 5 % 4 is 1, which selects RFTUnderAttackVO. A negative id gives a
            // negative remainder, matches no case and keeps the default.
            switch (towerId % 4)
            {
                case 0:
                    audioEvent = AudioFabricGameEvents.TFTUnderAttackVO;
                break;
                case 1:
                    audioEvent = AudioFabricGameEvents.RFTUnderAttackVO;
                break;
                case 2:
                    audioEvent = AudioFabricGameEvents.BFTUnderAttackVO;
                break;
                case 3:
                    audioEvent = AudioFabricGameEvents.LFTUnderAttackVO;
                break;
            }
            return audioEvent;
        }

        private void PlayEvent(AudioFabricGameEvents audioEvent)
        {
            int audioEventKey = (int)audioEvent;

            // Every key looked up here was seeded at initialization, because the events only come
            // from GetVOEvent.
            float timeSinceLastVO = TimeC.timeSinceLevelLoad - _lastVOTime[audioEventKey];

            // Strictly more than 30 seconds must pass. Because times are seeded at 0, no voiceover
            // plays in the first 30 seconds after the level loads: damage at 12 s gives 12, which
            // is not above 30.
            if (timeSinceLastVO > TIME_WITHOUT_REPLAY)
            {
                //set last play time
                _lastVOTime[audioEventKey] = TimeC.timeSinceLevelLoad;
                commandFactory.Execute<PlayVOCommand>((cmd) =>
                {
                    cmd.InjectAudioEvent(AudioFabricEvent.Name(audioEvent));
                });
            }
        }
    }
}
