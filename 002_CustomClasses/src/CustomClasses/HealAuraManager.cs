/*
 * Tracks heal auras per player, keeps their visuals above each player's driving seat and drives
 * healing from the local player's aura. StartAura creates or refreshes an entry, with a visual
 * only for teammates, and EndAura runs a final heal for the local player before destroying the
 * entry. LateTick moves visuals and, in the simulation state while the local player is alive with
 * an unexpired aura, accumulates time and heals teammates within the radius once the interval
 * passes, handing them to HealAuraHealer. It also animates pooled repair bot particles travelling
 * from one player to another.
 */
using System;
using Framework.Tick;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CustomClasses
{
    class HealAuraManager : IInitialize, ILateTickable
    {
        /// <summary>
        /// Used to check elapsed time at late update
        /// </summary>
        float _timer = 0f;

        [Inject(true)]
        IContainer container { get; set; }

        [Inject(true)]
        PlayerTeamsContainer teamsContainer { set; get; }

        [Inject(true)]
        LivePlayersContainer livePlayersContainer { get; set; }

        [Inject(true)]
        RigidbodyDataContainer rigidbodyDataContainer { get; set; }

        [Inject(true)]
        DrivingSeatsContainer seatsContainer { get; set; }
        
        [Inject(true)]
        GameObjectPool goPool { get; set; }
        
        [Inject(true)]
        global::Simulation.SpectateTarget spectateTarget { get; set; }

        readonly System.Collections.Generic.Dictionary<int, Data>
            _perPlayerData = new System.Collections.Generic.Dictionary<int, Data>();

        readonly UnityEngine.GameObject _repairBotParticleEffectPrefab;

        /// <summary>
        /// Reused list of allies in range, filled by DoHealing and handed to the healer.
        /// </summary>
        readonly FasterList<int> _allyPlayersInHealRange = new FasterList<int>();

        readonly HealAuraHealer _healer = new HealAuraHealer();

        /// <summary>
        /// Same offset is used for placing visuals and as the origin of the healing distance check.
        /// </summary>
        readonly Vector3 _aboveSeatOffset = Vector3.up * 1.25f;

        public HealAuraManager()
        {
            _repairBotParticleEffectPrefab =
                AssetBundleContainer.LoadGameObject("HealAuraRepairParticle", "DynamicEntities");
        }

        public void OnDependenciesInjected()
        {
            // The healer is filled from the container here; the container reference is then
            // dropped, so no later code can use it.
            container.Inject(_healer);
            container = null;
            // Game state is read once at injection; LateTick only heals if it was the simulation
            // state.
            _isSimState = WorldSwitching.GetGameState() == GameState.Simulation;
        }

        public void StartAura(int playerId, float radius, float expirationTime)
        {
            // For an existing aura only expiry and radius change; the visual is kept.
            if (_perPlayerData.TryGetValue(playerId, out var data))
            {
                data.SetExpirationTime(expirationTime);
                data.SetRadius(radius);
                return;
            }
            
            UnityEngine.GameObject visual = null;
            
            // Enemy auras get an entry without a visual, so UpdateVisual skips them.
            if (teamsContainer.IsOnMyTeam(TargetType.Player, playerId))
            {
                visual = UnityEngine.Object.Instantiate(AssetBundleContainer.LoadGameObject("HealAuraVisual",
                    "DynamicEntities")) as UnityEngine.GameObject;

                if (playerId == teamsContainer.localPlayerId)
                {
                    // For the local player's own aura, the child named NonLocalPlayer is removed
                    // from the visual when present.
                    var nonLocalPlayer = visual.transform.Find("NonLocalPlayer");
                    if (nonLocalPlayer != null)
                    {
                        UnityEngine.Object.Destroy(nonLocalPlayer.gameObject);
                    }
                }
            }
            
            data = new Data(expirationTime, radius, visual);

            _perPlayerData[playerId] = data;
        }

        public void EndAura(int playerId)
        {
            if (_perPlayerData.TryGetValue(playerId, out var data))
            {
                // When the local aura ends, one last heal runs with the time accumulated so far.
                if (playerId == teamsContainer.localPlayerId)
                {
                    DoHealing(data.radius);
                }

                data.Remove();
                _perPlayerData.Remove(playerId);
            }
        }

        #region LateTick

        bool _isSimState;

        internal void SetHPS(uint hps)
        {
            _healer.healingPerSecond = hps;
        }

        public void LateTick(float deltaSec)
        {
            // Nothing runs until the local player id is registered.
            if (!teamsContainer.OwnIdIsRegistered())
            {
                return;
            }

            var localHasAura = false;
            var radius = -1f;
            if (livePlayersContainer.IsPlayerAlive(TargetType.Player, teamsContainer.localPlayerId) &&
                _perPlayerData.TryGetValue(teamsContainer.localPlayerId, out var data))
            {
                // The aura counts as active up to and including its expiry time.
                localHasAura = global::Simulation.NetworkTime.FloatTime <= data.expiresAt;
                if (localHasAura)
                {
                    radius = data.radius;
                }
            }
          
            // Cleared every tick before DoHealing may refill it.
            _allyPlayersInHealRange.Clear();
            foreach (var kvp in _perPlayerData)
            {
                var playerId = kvp.Key;
                // Dead players' visuals are not moved and stay where they were.
                if (livePlayersContainer.IsPlayerDead(TargetType.Player, playerId))
                {
                    continue;
                }

                var dataModel = kvp.Value;
                UpdateVisual(playerId, dataModel);
            }

            if (_isSimState)
            {
                if (localHasAura)
                {
                    _timer += deltaSec;
                }

                // At about 60 frames per second (0.0167 s each) the timer passes 0.3333 after
                // about 20 frames, so healing fires roughly three times a second.
                if (localHasAura && _timer > HealAuraHealer.HEAL_INTERVAL)
                {
                    DoHealing(radius);
                }
            }
        }

        void UpdateVisual(int playerId, Data data)
        {
            try
            {
                if (data.visualGameObject == null)
                {
                    return;
                }

                var seat = seatsContainer.GetDrivingSeat(TargetType.Player, playerId);
                data.visualTransform.position = seat.position + _aboveSeatOffset;
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        void DoHealing(float localAuraRadius)
        {
            var seatPos = seatsContainer.GetDrivingSeat(TargetType.Player, teamsContainer.localPlayerId);
            var livePlayers = livePlayersContainer.GetLivePlayersByTypeInt((byte) TargetType.Player);
            for (var i = 0; i < livePlayers.Count; i++)
            {
                var playerId = livePlayers[i];
                if (teamsContainer.IsMe(playerId, TargetType.Player))
                {
                    continue;
                }

                // Only teammates other than the local player are considered.
                if (teamsContainer.GetMyTeam() != teamsContainer.GetPlayerTeam(TargetType.Player, playerId))
                {
                    continue;
                }

                var rigidBody = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerId);
                // Distance runs from the point above the local seat to each ally's centre of mass;
                // an ally exactly at the radius counts as in range.
                var distance = Vector3.Distance(seatPos.position + _aboveSeatOffset, rigidBody.worldCenterOfMass);
                if (distance <= localAuraRadius)
                {
                    _allyPlayersInHealRange.Add(playerId);
                }
            }

            if (_allyPlayersInHealRange.Count > 0)
            {
                // Healed time is clamped to 0..1, so a long gap never heals more than one second's
                // worth.
                _healer.SubmitHealablePlayers(_allyPlayersInHealRange, Mathf.Clamp01(_timer));
            }

            // The timer resets even when no ally was in range.
            _timer = 0f;
        }

        #endregion

        #region Data

        class Data
        {
            public float expiresAt { get; private set; }
            public float radius { get; private set; }
            public readonly UnityEngine.GameObject visualGameObject;
            public readonly UnityEngine.Transform visualTransform;

            public Data(float expiresAt, float radius, UnityEngine.GameObject visual)
            {
                this.expiresAt = expiresAt;
                if (visual != null)
                {
                    this.visualGameObject = visual;
                    visualTransform = visual.transform;
                }

                // Radius goes through SetRadius so particle sizes match it from creation.
                SetRadius(radius);
            }

            public void SetExpirationTime(float expiresAt)
            {
                this.expiresAt = expiresAt;
            }

            public void SetRadius(float radius)
            {
                this.radius = radius;
                if (visualTransform != null)
                {
                    // Each child particle system gets the diameter as start size, e.g. radius 6
                    // gives size 12.
                    var diameter = radius * 2;
                    var particleSystems = visualGameObject.GetComponentsInChildren<UnityEngine.ParticleSystem>();
                    foreach (var ps in particleSystems)
                    {
                        ps.startSize = diameter;
                    }
                }
            }

            internal void Remove()
            {
                UnityEngine.Object.Destroy(visualGameObject);
            }
        }

        #endregion

        #region RepairBotParticle

        bool _firstEffectCreated;

        internal void PlayRepairBotParticle(int fromPlayerId, int toPlayerId)
        {
            // Repair bot particles are skipped at quality level 1 or below.
            if (QualitySettingsUtility.qualityLevel <= 1)
            {
                return;
            }
            
            if (!_firstEffectCreated)
            {
                // The first call preallocates 16 pooled effects, each initialised inactive.
                goPool.Preallocate(_repairBotParticleEffectPrefab, 16, InitializeRepairBotParticle);
                _firstEffectCreated = true;
            }
            
            TaskRunner.Instance.Run(AnimateRepairBotParticleTask(fromPlayerId, toPlayerId));
        }

        internal System.Collections.IEnumerator AnimateRepairBotParticleTask(int fromPlayerId, int toPlayerId)
        {
            var isReversing = false;
            var ratio = 0f;

            var effect = goPool.Use(_repairBotParticleEffectPrefab, null, InitializeRepairBotParticle);
            var effectTransform = effect.transform;
            effect.SetActive(true);

            while (true)
            {
                if (livePlayersContainer.IsPlayerDead(TargetType.Player, fromPlayerId) ||
                    livePlayersContainer.IsPlayerDead(TargetType.Player, toPlayerId))
                {
                    break;
                }

                var from = seatsContainer.GetDrivingSeat(TargetType.Player, fromPlayerId);
                var to = seatsContainer.GetDrivingSeat(TargetType.Player, toPlayerId);

                if (!isReversing)
                {
                    // Ratio grows about 1.667 per second, so the loop ends after roughly 0.75 s
                    // once it passes 1.25; from ratio 1 on the clamped position stays at the
                    // target for about the last 0.15 s.
                    ratio += TimeC.deltaTime * 1.667f;
                }
                else
                {
                    ratio -= TimeC.deltaTime * 1.667f;
                }

                if (!isReversing && ratio > 1.25f ||
                    isReversing && ratio < -0.05f)
                {
                    break;
                }

                // Subtracting Vector3.down raises both ends by 0.2, and a random offset of up to
                // 0.025 adds jitter.
                effectTransform.position = Vector3.Lerp(from.position - Vector3.down * 0.2f,
                    to.position - Vector3.down * 0.2f, Mathf.Clamp01(ratio)) + UnityEngine.Random.onUnitSphere * 0.025f;
                yield return WaitCache.WaitForEndOfFrame();
            }

            // Also reached when either player dies; the effect is hidden and returned to the pool.
            effect.SetActive(false);
            goPool.Recycle(effect);
        }

        void InitializeRepairBotParticle(UnityEngine.GameObject gameObject)
        {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
