/*
 * Wraps WeaponAccuracyTrackerInternal for Unity. Awake creates it and Start starts it. SetOwner
 * initializes it with the owner and the injected modifier container. Enable and disable add it to
 * and remove it from the shared tick loop.
 */
using CustomClasses;
using Svelto.IoC;
using UnityEngine;

public sealed class WeaponAccuracyTracker : MonoBehaviour, IAssignOwner
{
    [Inject(true)]
    PlayerModifierContainer modifierContainer { get; set; }

    internal WeaponAccuracyTrackerInternal accuracyTracker { get; private set; }

    public void SetOwner(int ownerPlayerId, int machineId)
    {
        accuracyTracker.Initialize(ownerPlayerId, modifierContainer);
    }

    void Awake()
    {
        accuracyTracker = new WeaponAccuracyTrackerInternal(this);
    }

    void Start()
    {
        accuracyTracker.Start();
    }

    void OnEnable()
    {
        TickBehaviour.Instance.Add(accuracyTracker);
    }

    void OnDisable()
    {
        TickBehaviour.Instance.Remove(accuracyTracker);
    }
}
