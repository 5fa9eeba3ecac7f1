/// <summary>
/// Keeps the music, effects and voice-over Fabric group volumes in step with an injected master
/// volume controller. Start subscribes to the controller's volume changes, then either applies its
/// saved volumes or, if none are saved, hands the groups' current volumes to it. Disabling asks the
/// controller to save.
/// </summary>
public sealed class AudioVolumeSetter : UnityEngine.MonoBehaviour
{
  public Fabric.GroupComponent musicGroupComp;
  public Fabric.GroupComponent afxGroupComp;
  private Fabric.GroupComponent _voGroupComp;

  [Svelto.IoC.Inject(true)]
  internal MasterVolumeController masterVolumeController
  {
    private get;
    set;
  }

  [Svelto.IoC.Inject(true)]
  internal VolumeInitializer volumeInitializer
  {
    private get;
    set;
  }

  private void Start()
  {
    // With no controller injected, nothing is wired up and the voice-over group is never looked
    // up.
    if (this.masterVolumeController != null)
    {
      this.masterVolumeController.OnChangeMasterVolumes += this.WhenChangeMasterVolumes;
      // The voice-over group is the fourth child of the music group's parent.
      this._voGroupComp = this.musicGroupComp.transform.parent.GetChild(3).GetComponent<Fabric.GroupComponent>();
      if (this.masterVolumeController.GetMasterVolumesSaved())
      {
        this.musicGroupComp.Volume = this.masterVolumeController.GetMusicVolume();
        this.afxGroupComp.Volume = this.masterVolumeController.GetAFXVolume();
        // Voice-over has no stored volume of its own and follows effects, so effects at 0.8 with a
        // multiplier of 0.5 give 0.4.
        this._voGroupComp.Volume = this.afxGroupComp.Volume * Config.Current.Audio.VoiceoverVolumeMultiplier;
        this.volumeInitializer.Initialize(this.musicGroupComp.Volume, this.afxGroupComp.Volume);
      }
      else
      {
        // With nothing saved yet, the groups' current volumes become the controller's master
        // values.
        this.masterVolumeController.ChangeMasterVolumes(this.musicGroupComp.Volume, this.afxGroupComp.Volume);
        this.volumeInitializer.Initialize(this.musicGroupComp.Volume, this.afxGroupComp.Volume);
      }
    }
  }

  public void WhenChangeMasterVolumes(float musicVolume, float afxVolume)
  {
    this.musicGroupComp.Volume = musicVolume;
    this.afxGroupComp.Volume = afxVolume;
    // Null only when the fourth child holds no group.
    if ((UnityEngine.Object) this._voGroupComp != (UnityEngine.Object) null)
      this._voGroupComp.Volume = afxVolume * Config.Current.Audio.VoiceoverVolumeMultiplier;
  }

  private void OnDisable()
  {
    if (this.masterVolumeController == null)
      return;
    this.masterVolumeController.SaveMasterVolumes();
  }
}
