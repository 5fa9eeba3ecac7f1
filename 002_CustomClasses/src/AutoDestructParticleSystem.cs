/// <summary>
/// Deactivates its game object once its particle system has stopped and holds no live particles. It
/// checks from the late tick about every 0.75 seconds instead of every frame.
/// </summary>
public sealed class AutoDestructParticleSystem : UnityEngine.MonoBehaviour, Framework.Tick.ILateTickable, IDeParentBeforeMachineObjectDestroy, IDontInject
{
  private UnityEngine.ParticleSystem _particleSystem;
  private float _checkTime;
  private bool _recycled;

  private void Start() => this._particleSystem = this.particleSystem;

  private void OnEnable()
  {
    if ((UnityEngine.Object) TickBehaviour.Instance != (UnityEngine.Object) null)
      TickBehaviour.Instance.AddLate(this);
    this._recycled = false;
    // Starting at -0.5 puts the first check after just over 1.25 seconds of accumulated ticks from
    // enabling.
    this._checkTime = -0.5f;
  }

  private void OnDisable()
  {
    if ((UnityEngine.Object) TickBehaviour.Instance != (UnityEngine.Object) null)
      TickBehaviour.Instance.RemoveLate(this);
    this._recycled = true;
    this._checkTime = 0.0f;
  }

  public void LateTick(float deltaSec)
  {
    this._checkTime += deltaSec;
    if (this._recycled || (UnityEngine.Object) this._particleSystem == (UnityEngine.Object) null || this._checkTime <= 0.75)
      return;
    this._checkTime = 0.0f;
    // IsAlive(true) also counts child particle systems, so the object stays active while nested
    // effects still have particles.
    bool flag = this._particleSystem.isPlaying | this._particleSystem.IsAlive(true);
    if (flag)
      return;
    this._recycled = true;
    this.gameObject.SetActive(false);
  }
}
