/*
 * Plays impact sounds for collisions reported by client physics machine updaters. Register
 * subscribes to an updater's collision event. Each collision picks a material (metal, rock or
 * sand) from the hit collider's layer and tags, and a size from the impact magnitude. The matching
 * sound event then plays on a pooled audio object placed at the hit point. The pool is
 * preallocated when the framework initialises.
 */
using Fabric;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses
{
    class RemoteCollisionAudio : IWaitForFrameworkInitialization
    {
        static readonly string AudioObjName = "RemoteCollisionAudio";
        const int AudioPoolId = 534799;

        CustomTags _customTags { get { return CustomTags.Instance; } }

        [Inject(true)]
        internal GameObjectPool objectPool { private get; set; }

        internal void Register(IMachineUpdater updater, int pid, int mid)
        {
            var iter = updater as MachineUpdaterClientPhysics;

            // Updaters of any other type get no subscription, so their collisions play nothing.
            if(iter != null)
            {
                iter.OnCollison += HandleCollision;
            }
        }

        void HandleCollision(IMachineUpdater updater, Vector3 velocity, Vector3 velocityNormalized, float magnitude, float timestamp, RaycastHit hitInfo)
        {

            int layer = hitInfo.collider.gameObject.layer;
            Vector3 pos = hitInfo.point;

            // The magnitude is scaled by 0.24 and clamped to 0–1 to give the Impact_Velocity
            // parameter; e.g. magnitude 2 gives 0.48, and any magnitude from about 4.17 up gives
            // 1.
            float impact_velocity = 0f;
            if (magnitude > 0f)
            {
                impact_velocity = magnitude;
                impact_velocity *= 0.24f;
                impact_velocity = Mathf.Clamp(impact_velocity, 0f, 1f);
            }

            // Tags are checked on the collider's parent when it has one, otherwise on the collider
            // itself.
            Transform part = hitInfo.collider.transform.parent;
            if (part == null)
                part = hitInfo.collider.transform;

            // Metal is tested first, so a hit on the PROPS or TERRAIN layer that also carries a
            // metal tag plays metal sounds. The custom-tag check is skipped when
            // CustomTags.Instance is null.
            if (layer == 19 || part.gameObject.CompareTag("MetalAudio") || hitInfo.collider.gameObject.CompareTag("MetalAudio") || (_customTags != null && _customTags.CompareTags(part.gameObject, CustomTagEnum.MetalCollisionAudio, CustomTagEnum.MetalCollisionAudioAndHitParticle)))
            {
                // Metal
                if (magnitude > 6f)
                {
                    // Above 6 plays the large sound, above 3 the medium one, and otherwise the
                    // small one; e.g. magnitude 4 plays medium. Rock and sand use the same
                    // thresholds.
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Metal_lrg", impact_velocity, pos, updater, 3, timestamp);

                }
                else if (magnitude > 3f)
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Metal_med", impact_velocity, pos, updater, 2, timestamp);
                }
                else
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Metal_sml", impact_velocity, pos, updater, 1, timestamp);
                }
                return;
            }
            if (layer == GameLayers.PROPS)
            {
                // Rock
                if (magnitude > 6f)
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Rock_lrg", impact_velocity, pos, updater, 3, timestamp);
                }
                else if (magnitude > 3f)
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Rock_med", impact_velocity, pos, updater, 2, timestamp);
                }
                else
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Rock_sml", impact_velocity, pos, updater, 1, timestamp);
                }
                return;
            }
            // Only sand has a lower cutoff: at magnitude 0.3 or less nothing plays, while metal
            // and rock play their small sound for any hit.
            if (layer == GameLayers.TERRAIN)
            {
                // Sand
                if (magnitude > 6f)
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Sand_lrg", impact_velocity, pos, updater, 3, timestamp);
                }
                else if (magnitude > 3f)
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Sand_med", impact_velocity, pos, updater, 2, timestamp);
                }
                else if (magnitude > 0.3f)
                {
                    PlayImpactSound("KUB_DEMO_fabric_Phys_Impact_Sand_sml", impact_velocity, pos, updater, 1, timestamp);
                }
            }

        }

        public void OnFrameworkInitialized() {
            // Reserves 20 objects; Use and SetNumberedPool pass the same name and id, which ties
            // allocation and recycling to this one pool.
            objectPool.Preallocate(AudioObjName, AudioPoolId, 20, OnInitAudioObj);
        }

        void OnInitAudioObj(GameObject obj)
        {
            // Pooled objects start inactive, and PlayImpactSound activates one for each sound.
            obj.SetActive(false);
            AutoRecycleBehaviour recycled = obj.AddComponent<AutoRecycleBehaviour>();
            recycled.SetNumberedPool(objectPool, AudioPoolId);
            DisableAfterTime life = obj.AddComponent<DisableAfterTime>();
            life.life = 4f;
        }

        void PlayImpactSound(string sound, float impact_velocity, Vector3 pos, IMachineUpdater updater, int size, float timeStamp)
        {
            // The same initializer as Preallocate is passed, so any object set up here gets the
            // same recycle and lifetime components.
            GameObject wep = objectPool.Use(AudioObjName, AudioPoolId, null, OnInitAudioObj);
            wep.SetActive(true);
            wep.transform.position = pos;

            // The pooled object is passed as the event target, and the Impact_Velocity parameter
            // is then set for the same sound on that same object.
            Fabric.EventManager.Instance.PostEvent(sound, EventAction.PlaySound, null, wep);
            Fabric.EventManager.Instance.SetParameter(sound, "Impact_Velocity", impact_velocity, wep);
        }
    }
}
