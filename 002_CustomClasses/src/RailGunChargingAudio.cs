/*
 * Plays rail cannon charging sounds in two ways. The local player's sounds come from three
 * AudioSources on one created GameObject, while other weapons post named events to the Fabric
 * EventManager on the weapon object. OnDependenciesInjected builds those local sources and must
 * run before any play method, and Initialise can later replace the event names and the pitch step
 * from a RailGunAudioSettings. Callers choose the path on each call through isLocal.
 */
using Fabric;
using Svelto.IoC;
using UnityEngine;

sealed class RailGunChargingAudio : IInitialize
{
    [Inject(true)] internal MasterVolumeController masterVolumeController { private get; set; }

    /// <summary>
    /// Defaults used until Initialise copies values from a RailGunAudioSettings.
    /// </summary>
    private string _chargeSound = "RailCannonLoopChargingL5";
    private string _fullyChargedSound = "RailCannonLoopEnergyL5";
    private string _chargeCompleteSound = "RailCannonChargedClickL5";
    private float _pitchChange = 0.15f;
    private AudioSource localChargedAudio;
    private AudioSource localReloadStartAudio;
    private AudioSource localReloadStartAudio2;

    public void OnDependenciesInjected()
    {
        var localChargingAudioGameObject = new GameObject("RailGunLocalChargingAudio");

        localChargedAudio = localChargingAudioGameObject.AddComponent<AudioSource>();
        localReloadStartAudio = localChargingAudioGameObject.AddComponent<AudioSource>();
        localReloadStartAudio2 = localChargingAudioGameObject.AddComponent<AudioSource>();

        localChargedAudio.clip = AssetBundleContainer.LoadAudioClip("railgun_lock");
        localReloadStartAudio.clip = AssetBundleContainer.LoadAudioClip("railgun_load");
        localReloadStartAudio2.clip = AssetBundleContainer.LoadAudioClip("ROB_soundfx_KUBE_rail_cannon_start_charge01");

        // Volumes are scaled by the AFX volume read once here, so later changes to that setting do
        // not reach these sources.
        var afxVolume = masterVolumeController.GetAFXVolume();

        localChargedAudio.volume = 0.5f * afxVolume;
        localReloadStartAudio.volume = 1f * afxVolume;
        localReloadStartAudio2.volume = 0.5f * afxVolume;

        InitAudioSrc(localChargedAudio);
        InitAudioSrc(localReloadStartAudio);
        InitAudioSrc(localReloadStartAudio2);

        // Base pitch only; StartCharging overwrites it with a random value before each play.
        localReloadStartAudio.pitch = 1.05f;
    }

    private void InitAudioSrc(AudioSource src)
    {
        src.playOnAwake = false;
        // panLevel 0 makes the source play as 2D, without position.
        src.panLevel = 0;
    }

    public void Initialise(RailGunAudioSettings railGunAudioSettings)
    {
        _chargeSound = railGunAudioSettings.chargeSound;
        _fullyChargedSound = railGunAudioSettings.fullyChargedSound;
        _chargeCompleteSound = railGunAudioSettings.chargeCompleteSound;
        _pitchChange = railGunAudioSettings.pitchChange;
    }

    public void StartCharging(GameObject weapon, bool isLocal, bool firstReload)
    {
        string chargeSound = _chargeSound;

        if (isLocal)
        {
            // To fix stacking issues, make sure this can only be played once
            if(!localReloadStartAudio.isPlaying)
            {
                // A random pitch in [1.02, 1.06] varies each reload. On the first reload it is
                // multiplied by 1.3 (e.g. 1.04 becomes 1.352) and plays at once; otherwise it
                // starts after 0.67 seconds.
                localReloadStartAudio.pitch = UnityEngine.Random.Range(1.02f , 1.06f);

                if (!firstReload)
                {
                    localReloadStartAudio.PlayDelayed(0.67f);
                }
                else
                {
                    localReloadStartAudio.pitch *= 1.3f;
                    localReloadStartAudio.Play();
                }
            }

            // The second start sound plays on every local call, even while the first is still
            // playing.
            localReloadStartAudio2.Play();

        }
        else if (WorldSwitching.IsSingleplayer())
        {
            // Remote weapons only get the charging sound in singleplayer. The pitch is reset to 1
            // so UpdateChargingAudio can raise it from there.
            Fabric.EventManager.Instance.PostEvent(chargeSound, EventAction.PlaySound, null, weapon);
            Fabric.EventManager.Instance.PostEvent(chargeSound, EventAction.SetPitch, 1f, weapon);
        }
    }

    public void UpdateChargingAudio(float chargeAmount, GameObject weapon)
    {
        // Pitch grows linearly with charge: with the default step of 0.15, a charge of 1 gives
        // 1.15 and a charge of 0.5 gives 1.075.
        var pitchChange = 1f + chargeAmount * _pitchChange;
        Fabric.EventManager.Instance.PostEvent(_chargeSound, EventAction.SetPitch, pitchChange, weapon);
    }

    public void ChargeCompleteSound(GameObject weapon, bool isLocal)
    {
        if (isLocal)
        {
            localChargedAudio.Play();
        }
        else
        {
            Fabric.EventManager.Instance.PostEvent(_chargeCompleteSound, EventAction.PlaySound, null, weapon);
        }
    }

    public void StopCharging(GameObject weapon, bool isLocal)
    {
        if (isLocal)
        {
            localChargedAudio.Play();
        }
        else
        {
            string chargeSound = _chargeSound;
            Fabric.EventManager.Instance.PostEvent(chargeSound, EventAction.StopSound, null, weapon);
            Fabric.EventManager.Instance.PostEvent(_chargeCompleteSound, EventAction.PlaySound, null, weapon);
        }
    }

    public void StopCharged(GameObject weapon)
    {
        Fabric.EventManager.Instance.PostEvent(_fullyChargedSound, EventAction.StopSound, null, weapon);
    }

    public void AllWeaponsCharged(GameObject weapon, bool isLocal)
    {
        // The all-charged sound is gated by config and posted on the weapon for both local and
        // remote callers; only the local path also stops the reload sound.
        if(Config.Current.Misc.EnableRailAllReloadedSound)
        {
            Fabric.EventManager.Instance.PostEvent("RailCannonAllCharged", EventAction.PlaySound, null, weapon);
        }

        if (isLocal)
        {
            localReloadStartAudio.Stop();
        }
    }

    public void StopAll(GameObject weapon, bool isLocal)
    {
        string chargeSound = _chargeSound;
        if (isLocal)
        {
            localReloadStartAudio.Stop();
        }
        else
        {
            Fabric.EventManager.Instance.PostEvent(chargeSound, EventAction.StopSound, null, weapon);
            Fabric.EventManager.Instance.PostEvent(_chargeCompleteSound, EventAction.StopSound, null, weapon);
        }
    }
}
