/*
 * Loads the Fabric audio prefabs from registered bundles into the running game's Fabric event
 * hierarchy and keeps their volumes in step with the sound-effects setting. Run returns early,
 * without touching Fabric, when the registry holds no bundles. Otherwise, for each bundle, it
 * records its randomization counts and instantiates each prefab. It notes the authored volume of
 * each Fabric component that must be scaled, then attaches the instance under the group whose name
 * matches the bundle's parent name. Later volume events rescale every recorded component from that
 * stored base. OnFrameworkDestroyed unsubscribes and destroys the instantiated objects.
 */
using CustomClasses.Audio;
using Fabric;
using Svelto.Context;
using Svelto.IoC;
using System;
using System.Collections.Generic;
using UnityEngine;
using Component = Fabric.Component;
using GameObject = UnityEngine.GameObject;
using Object = UnityEngine.Object;

namespace CustomClasses.Audio
{
    /// <summary>
    /// Handles attaching fabric audio bundles.
    /// </summary>
    class FabricAudioUpdater : IWaitForFrameworkDestruction
    {
        /// <summary>
        /// Both injected services are dereferenced in Run and OnFrameworkDestroyed, so they must be
        /// resolved before either runs.
        /// </summary>
        [Inject(true)]
        VolumeInitializer volumeInitializer { get; set; }

        [Inject(true)]
        MasterVolumeController volumeController { get; set; }

        /// <summary>
        /// Maps each tracked Fabric component to its volume as authored, before any scaling.
        /// Keeping the base avoids compounding: with base 0.8, sfx 0.5 gives 0.4, and a later sfx
        /// of 1 restores 0.8 rather than 0.4.
        /// </summary>
        Dictionary<Component, float> _audioToBaseVolumeDict = new Dictionary<Component, float>();

        public void OnFrameworkDestroyed()
        {
            volumeInitializer.OnVolumeInitialized -= OnVolumesChanged;
            volumeController.OnChangeMasterVolumes -= OnVolumesChanged;

            // Keys can include a root component and its children from the same instance;
            // destroying a root also takes its child objects with it.
            var enumerator = _audioToBaseVolumeDict.Keys.GetEnumerator();
            
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.gameObject != null)
                {
                    Object.Destroy(enumerator.Current.gameObject);
                }
            }

            _audioToBaseVolumeDict = null;
        }

        /// <summary>
        /// Only the sound-effects level is applied; musicVol is ignored.
        /// </summary>
        private void OnVolumesChanged(float musicVol, float sfxVol)
        {
            // Disconnect the event to save one subscriber
            volumeInitializer.OnVolumeInitialized -= OnVolumesChanged;

            var enumerator = _audioToBaseVolumeDict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var fabricAudio = enumerator.Current.Key;
                var baseVolume = enumerator.Current.Value;

                fabricAudio.Volume = baseVolume * sfxVol;
            }
        }

        public void Run()
        {
            try
            {
                // Handlers are attached even when no bundles exist, in which case they iterate an
                // empty dictionary.
                volumeInitializer.OnVolumeInitialized += OnVolumesChanged;
                volumeController.OnChangeMasterVolumes += OnVolumesChanged;

                if (FabricAudioRegistry.bundles.Count == 0)
                {
                    return;
                }

                var fabricMgr = FabricManager.Instance;
                var fabricEvents = Fabric.EventManager.Instance;

                if (fabricEvents == null)
                {
                    Debug.LogError($"[{GetType().Name}] Fabric event manager not found");
                    return;
                }

                // Iterate the loaded assets, since all asset bundles are loaded in the `LoadContentSource` class
                foreach (var bundle in FabricAudioRegistry.bundles)
                {
                    #region Register audio group event data
                    // The first bundle to register an event name wins; later bundles with the same
                    // name leave the stored count unchanged.
                    foreach (var body in bundle.customRandomizationData)
                    {
                        if (!AudioRandomization.Data.ContainsKey(body.eventName))
                        {
                            AudioRandomization.Data.Add(body.eventName, body.count);
                        }
                    }
                    #endregion

                    #region Iterate GameObjects in the asset bundle, which should have the Fabric audio data
                    foreach (var package in bundle.audioComponentGameObjectsToInclude)
                    {
                        try
                        {
                            // The prefab root is expected to carry both an EventListener and a
                            // Fabric Component; a missing one throws further down and is caught
                            // per package.
                            var goInstance = Object.Instantiate(package) as GameObject;

                            var eventListener = goInstance.GetComponent<EventListener>();
                            var component = goInstance.GetComponent<Component>();

                            // This result also contains the root component itself, which is why
                            // the loop skips it.
                            var childComponents = goInstance.GetComponentsInChildren<Component>();

                            #region Prepare the dictionary containing references to volume of Fabric components
                            // The volume of a `Fabric.Component` needs to be marked, and applied per volume change
                            // Since `Fabric.GroupComponent` usually consists of multiple `Fabric.Component` children, they all must be treated separatelly
                            _audioToBaseVolumeDict.Add(component, component.Volume);

                            foreach (var childComponent in childComponents)
                            {
                                if (childComponent != component)
                                {
                                    // Only children flagged to override their parent's volume get
                                    // their own entry; other children are never rescaled directly.
                                    if (childComponent.OverrideParentVolume)
                                    {
                                        // The child is stored with its own authored volume.
                                        _audioToBaseVolumeDict.Add(childComponent, childComponent.Volume);
                                    }
                                }
                            }
                            #endregion

                            // Magically attach custom Fabric audio to game Fabric bank
                            var fabricBankGroups = fabricEvents.GetComponentsInChildren<GroupComponent>();
                            foreach (var fabricGroup in fabricBankGroups)
                            {
                                // Matching is case-insensitive against fabricAudioParentName,
                                // which defaults to "kubes". If no group matches, the instance
                                // stays unparented and no listener is registered, yet its volumes
                                // remain tracked.
                                if (fabricGroup.gameObject.name.ToLower() == bundle.fabricAudioParentName.ToLower())
                                {
                                    Utility.Console.Log(eventListener._eventName ?? "");

                                    // Set parent of custom fabric event
                                    goInstance.transform.SetParent(fabricGroup.transform);

                                    // Initialise the custom component under the group component
                                    component.Initialise(fabricGroup, false);

                                    // Add the custom component to the group component
                                    fabricGroup.AddComponent(component);

                                    // Attach event listener to fabric manager
                                    fabricEvents.RegisterListener(component, eventListener._eventName);
                                    // The listener's event name is also added to the manager's
                                    // list of known event names.
                                    fabricEvents.AddEventNames(new string[1] { eventListener._eventName });

                                    // Breaks the fabricBankGroups loop, since initialization is done
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure in one prefab is logged and the loop moves on to the next
                            // package.
                            Utility.Console.LogError(new Exception($"[{GetType().Name}] Error while spawning {package.name}", e));
                        }
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                // Catches anything outside the per-package handler, such as a null randomization
                // or prefab array on a bundle.
                Debug.LogException(new Exception($"[{GetType().Name}] an error occured. ", e));
            }
        }
    }
}
