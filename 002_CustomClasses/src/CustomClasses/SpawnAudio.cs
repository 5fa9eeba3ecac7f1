/*
 * Plays the spawn sound: a 2D audio source for the local player, and the registered Fabric event
 * on a remote player's object. The local source is built once after injection, so
 * RegisterAudioEvent only affects remote sounds.
 */
using Fabric;
using UnityEngine;
using Svelto.IoC;

namespace CustomClasses
{
    class SpawnAudio : ISpawnAudio
    {
        [Inject(true)]
        internal MasterVolumeController masterVolumeController { private get; set; }

        [Inject(true)]
        internal CameraHelper cameraHelper { private get; set; }

        public void OnDependenciesInjected()
        {
            InitializeLocalAudioEffect();
        }

        private void InitializeLocalAudioEffect()
        {
            var go = new GameObject("RespawnLocalAudio");
            _localAudioEvent = go.AddComponent<AudioSource>();
            _localAudioEvent.clip = AssetBundleContainer.LoadAudioClip("Respawn");

            // The volume is read only here, when the source is created.
            float sfx = masterVolumeController.GetAFXVolume();
            _localAudioEvent.volume = sfx;
            InitAudioSrc(_localAudioEvent);
        }

        private void InitAudioSrc(AudioSource src)
        {
            src.playOnAwake = false;
            // A panLevel of 0 makes the source fully 2D, so it plays at the same level wherever
            // the listener is.
            src.panLevel = 0f;
        }

        public void PlaySpawnAudio(GameObject onGameObject, bool isLocal)
        {
            if (isLocal)
            {
                Utility.Console.Log("Playing local spawn sound");
                _localAudioEvent.PlayDelayed(0.1f);
            }
            else
            {
                float dist = cameraHelper.GetDistanceFromPoint(onGameObject.transform.position, false, 1f);

                //Spawn sounds of other players are quite annoying
                //So we only play sounds that are close enough and limit them so that they won't stack
                if (dist <= 200 && _nextAllowedSpawnPointSoundTime < TimeC.timeSinceLevelLoad)
                {
                    Fabric.EventManager.Instance.PostEvent(_audioEvent, EventAction.PlaySound, null, onGameObject);
                    _nextAllowedSpawnPointSoundTime = TimeC.timeSinceLevelLoad + NONLOCAL_SOUND_MINIMAL_DELAY;
                    Utility.Console.Log("Playing remote spawn sound");
                }
            }
        }

        public void RegisterAudioEvent(string audioEvent)
        {
            _audioEvent = audioEvent;
        }

        string _audioEvent;
        AudioSource _localAudioEvent;
        float _nextAllowedSpawnPointSoundTime = -1;

        const float NONLOCAL_SOUND_MINIMAL_DELAY = 0.75f;
    }
}
