/*
 * Holds the serializable renderer, collider and effect settings for tesla rams, plus a manager
 * that tracks rams per player and times a damage reduction after a collision. Once its
 * dependencies are injected, the manager subscribes to health changes and tells every ram
 * registered for the hit player to check health on damage or on heal. GetDamageMultiplier returns
 * 1 for a first hit and starts a timer coroutine; while that coroutine runs, later hits get a
 * reduced multiplier that climbs back toward 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Simulation;
using Svelto.IoC;
using UnityEngine;
using CustomClasses;
using CustomClasses.Simulation;

namespace Simulation
{
    [Serializable]
    public sealed class TeslaRamRenderers
    {
        public GameObject[] blades;
        public GameObject[] leftArm;
        public GameObject[] rightArm;
    }

    [Serializable]
    public sealed class TeslaRamColliders
    {
        public Collider[] blades;
        public Collider[] leftArm;
        public Collider[] rightArm;
    }

    [Serializable]
    public sealed class TeslaRamEffects
    {
        public GameObject impactEffectPrefab = null;
        public GameObject impactEffectPrefabE = null;
        public GameObject environmentImpactPrefab = null;
        public float CameraShakeDuration = 0;
        public float CameraShakeMag = 0;
        public GameObject protoniumImpact = null;
        public GameObject protoniumImpactE = null;

        public string AudioOnEnabled = "KUB_DEMO_fabric_LaserCannon_lvl01_Fire";

        public string AudioOnImpact = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_kube";
    }

    internal sealed class TeslaRamManager : IInitialize
    {
        /// <summary>
        /// Keyed by player id; a set is created on first registration and stays in place, possibly
        /// empty, after unregistering.
        /// </summary>
        Dictionary<int, HashSet<InternalTeslaRam>> _teslaRamsPerPlayers = new Dictionary<int, HashSet<InternalTeslaRam>>();

        [Inject (UserRegistrationForInjection = true)]
        internal HealthTracker tracker { private get; set; }

        const float WAIT_TIME = 1.0f;

        bool _collisionDetected = false;
        float _damageMult = 0;

        public void OnDependenciesInjected()
        {
            tracker.OnPlayerHealthChanged += HandleOnPlayerHealthChanged;
        }

        /// <summary>
        /// Damage a player does to itself is ignored, and a change of zero triggers nothing.
        /// </summary>
        void HandleOnPlayerHealthChanged(int shooterId, int hitPlayerId, int deltaHealth, TargetType shooterTargetType)
        {
            HashSet<InternalTeslaRam> teslaRam;
            if(_teslaRamsPerPlayers.TryGetValue(hitPlayerId, out teslaRam))
            {
                foreach(var item in teslaRam)
                {
                    if(deltaHealth < 0)
                    {
                        if(shooterId != hitPlayerId)
                            item.CheckHealthOnDamage();
                    }
                    else if(deltaHealth > 0)
                    {
                        item.CheckHealthOnHeal();
                    }
                }                
            }
        }

        /// <summary>
        /// Because the rams sit in a HashSet, registering the same ram twice has no effect.
        /// </summary>
        public void Register(int playerId, InternalTeslaRam teslaRam)
        {
            if(_teslaRamsPerPlayers.ContainsKey(playerId) == false)
            {
                var teslaRams = new HashSet<InternalTeslaRam>();
                teslaRams.Add(teslaRam);
                _teslaRamsPerPlayers[playerId] = teslaRams;
            }
            else
            {
                _teslaRamsPerPlayers[playerId].Add(teslaRam);
            }
        }

        /// <summary>
        /// Unknown player ids are ignored.
        /// </summary>
        public void UnRegister(int playerId, InternalTeslaRam teslaRam)
        {
            if(_teslaRamsPerPlayers.ContainsKey(playerId))
            {
                _teslaRamsPerPlayers[playerId].Remove(teslaRam);
            }
        }

        /// <summary>
        /// The collision state is a single shared field, not one per player. Protonium hits are
        /// clamped to 0.75 to 1 and other hits to 0.9 to 1.
        /// </summary>
        public float GetDamageMultiplier(bool isProtonium)
        {
            if(!_collisionDetected)
            {
                TaskRunner.Instance.Run(WaitTimer(isProtonium));
                return 1;
            }
            else
            {
                if(isProtonium)
                {
                    return Mathf.Clamp(_damageMult, 0.75f, 1f);
                }
                else
                {
                    return Mathf.Clamp(_damageMult, 0.9f, 1f);
                }
            }
        }

        /// <summary>
        /// Starts at 0.75 for protonium or 0.875 otherwise and rises by 0.9 per second of frame
        /// time, so it reaches 1 after about 0.28 or 0.14 seconds and then clears the flag.
        /// </summary>
        IEnumerator WaitTimer(bool isProtonium)
        {
            _collisionDetected = true;
            var mult = 0.875f;
            if(isProtonium)
            {
                mult = 0.75f;
            }

            _damageMult = mult;
            while(_damageMult < 1)
            {
                yield return null;
                _damageMult += TimeC.deltaTime * 0.9f;                
            }
            _collisionDetected = false;
        }
    }
}
