/// <summary>
/// Returns its game object to a GameObjectPool whenever the object is disabled. It passes the pool
/// ID set through SetNumberedPool, or -1 after SetPool.
/// </summary>
internal class AutoRecycleBehaviour : UnityEngine.MonoBehaviour, IDeParentBeforeMachineObjectDestroy, IDontInject
{
  private int _id = -1;
  private GameObjectPool _pool;
  private UnityEngine.GameObject GO;

  protected virtual void Awake() => this.GO = this.gameObject;

  public void SetPool(GameObjectPool pool) => this.SetNumberedPool(pool, -1);

  public void SetNumberedPool(GameObjectPool pool, int poolID)
  {
    this._pool = pool;
    this._id = poolID;
  }

  /// <summary>
  /// A pool must be set before the first disable, since _pool starts out unset.
  /// </summary>
  protected virtual void Recycle() => this._pool.Recycle(this.GO, this._id);

  protected virtual void OnDisable() => this.Recycle();
}
