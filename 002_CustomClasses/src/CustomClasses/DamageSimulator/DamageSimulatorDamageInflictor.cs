/*
 * Applies a fixed block of damage wherever the user left-clicks a destructible target in the
 * damage simulator. Each click casts a ray from the simulator camera through the mouse position
 * and resolves it with the weapon raycast helper. The hit grid cell then becomes a proposed
 * destruction group, that group becomes per-cube hit info, and the info goes to the cube parser
 * and destruction manager. Every lookup uses shooter id 0 and the player target type, so the
 * machine damaged is the one stored under that single lookup key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Svelto.IoC;
using Framework.ES;
using Simulation;

namespace CustomClasses.DamageSimulator
{
    class DamageSimulatorDamageInflictor : Framework.Tick.ITickable
    {


        /// <summary>
        /// Serves both as the shooter id and as the owner id in the lookup key, so the shooter and
        /// the damaged machine share this id.
        /// </summary>
        private const int SHOOTER_ID = 0;
        
        
        
        /// <summary>
        /// Fixed inputs for every click. barrierProtRatio is passed on as the chassis damage ratio
        /// and resistivityRatio as the conducted ratio.
        /// </summary>
        int damageToDeal = 41430;
        float resistivityRatio = 1.0f;
        float electronivityRatio = 1.25f;
        float barrierProtRatio = 0f;

        UnityEngine.Camera _camera;
        UnityEngine.Transform _cameraT;


        [Inject(true)] private HitCubesParser cubeParser { get; set; }

        [Inject(true)] private DestructionManager destructionManager { get; set; }

        [Inject(true)] private NetworkMachineManager machineManager { get; set; }

        [Inject(true)] private RigidbodyDataContainer rigidbodyDataContainer { get; set; }

        [Inject(true)] private PlayerTeamsContainer playerTeamsContainer { get; set; }
        [Inject(true)] private MachineRootContainer machineRootContainer { get; set; }

        [Inject(true)] private ICubeDamagePropagator damagePropagator { get; set; }



        public void Tick(float deltaSec)
        {

            if (Input.GetMouseButtonDown(0))
            {
                // Cast Ray forward from mouse to the point where the mouse position is
                if (_cameraT == null)
                {
                    UnityEngine.Camera[] cameras = UnityEngine.Object.FindObjectsOfType<UnityEngine.Camera>();
                    foreach (var cameraC in cameras)
                    {
                        if (cameraC.gameObject.name.StartsWith("DamageSimulatorCamera"))
                        {
                            _camera = cameraC;
                            _cameraT = cameraC.transform;
                            break;
                        }
                    }
                }
                UnityEngine.Ray ray = _camera.ScreenPointToRay(Input.mousePosition);

                WeaponRaycastUtility.Ray miniRay = new WeaponRaycastUtility.Ray();
                miniRay.startPosition = ray.origin;
                miniRay.direction = ray.direction;
                miniRay.range = 1000; // Range of ray, just because

                WeaponRaycastUtility.HitResult result = new WeaponRaycastUtility.HitResult();
                result.normal = Vector3.up; // Set to something that isn't just Vector3.Zero

                bool hit = CalculateHits(miniRay, ref result);

                // Only destructible target types take damage, but the log below reports every
                // cast.
                if (hit && LayerToTargetType.IsTargetDestructible(result.targetType))
                {
                    DoDamageAt(result.gridHit.hitGridPos, this.damageToDeal, barrierProtRatio, resistivityRatio,
                        electronivityRatio);
                }

                Utility.Console.Log($"Raycasting! hit anything: {hit}");


            }
        }


        private bool CalculateHits(WeaponRaycastUtility.Ray ray, ref WeaponRaycastUtility.HitResult hitResult)
        {
            
            // The raycast parameters are rebuilt on every call from the injected containers, with
            // SHOOTER_ID as the shooter.
            WeaponRaycastUtility.Parameters param = new WeaponRaycastUtility.Parameters();
            param.machineRootContainer = machineRootContainer;
            param.playerTeamsContainer = playerTeamsContainer;
            param.machineManager = machineManager;
            param.fusionShieldTag = WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG;
            param.shooterId = SHOOTER_ID;
            
            
            return WeaponRaycastUtility.RaycastWeaponAim(ray, param, ref hitResult);
        }


    
        void DoDamageAt(Byte3 hitGridPos, int damage, float damageRatioToChassis,
            float damageRatioConducted, float electronivityRatio)
        {
            // Zero or negative damage does nothing.
            if (damage > 0)
            {
                // Key for the player-type machine with owner 0. The machine map and the rigidbody
                // are both fetched with it, so they describe the same machine.
                int key = LookupKey.GetCombinedKey(TargetType.Player, SHOOTER_ID, 0);
                IMachineMap machineMap = machineManager.GetMachineMapLookupKey(key);
                Rigidbody componentByLookupKey = rigidbodyDataContainer.GetRigidBodyDataLookupKey(key);

                InstantiatedCube instantiatedCube = MachineUtility.GetCubeAtGridPosition(hitGridPos, machineMap);

                // The propagator first proposes which cubes the damage reaches.
                // GenerateDestructionGroupHitInfo then fills the fresh list, by reference, with
                // hit info for that group.
                DestructionGroup destructionGroup = damagePropagator.GetProposedDamage(SHOOTER_ID, instantiatedCube,
                    damage, damageRatioToChassis, damageRatioConducted, electronivityRatio, 1f, machineMap,
                    componentByLookupKey, TargetType.Player);

                List<HitCubeInfo> hitCubeInfo = new List<HitCubeInfo>();
                damagePropagator.GenerateDestructionGroupHitInfo(SHOOTER_ID, destructionGroup, ref hitCubeInfo,
                    machineMap);
                ExecuteDamage(hitCubeInfo);
            }
        }





        private void ExecuteDamage(List<HitCubeInfo> hitCubeInfo)
        {
            // A fresh state dictionary per call: ParseDestroyedData fills it from the hit info and
            // PerformDestruction then applies it, so the two calls must stay in this order.
            Dictionary<int, DestructionGroup> destructionState = new Dictionary<int, DestructionGroup>();
            this.cubeParser.ParseDestroyedData(destructionState, TargetType.Player, 0, SHOOTER_ID, hitCubeInfo);
            this.destructionManager.PerformDestruction(destructionState, SHOOTER_ID, Byte3.zero, TargetType.Player);



        }
    }



}
