/*
 * Unity component carrying editable rail cannon sound event names and pitch and volume steps. Once
 * injected, it hands itself to the shared RailGunChargingAudio, which copies some of the names and
 * pitchChange.
 */
using UnityEngine;
using Svelto.IoC;

public class RailGunAudioSettings : MonoBehaviour, IInitialize
{
    [Inject(true)] internal RailGunChargingAudio railGunChargingAudio { private get; set; }

    public string chargeSound = "RailCannonLoopChargingL5";
    public string fullyChargedSound = "RailCannonLoopEnergyL5";
    public string chargeCompleteSound = "RailCannonChargedClickL5";
    public string allChargeCompleteSound = "RailCannonAllCharged";
    public string overheatSound = "RailCannonLoopOverheatingL5";
    public string deactivateSound = "RailCannonChargedDeactivatedL5";
    public float pitchChange = 0.15f;
    public float volumeChange = 0.15f;
    public float chargedPitchChange;

    public void OnDependenciesInjected()
    {
        railGunChargingAudio.Initialise(this);
    }
}
