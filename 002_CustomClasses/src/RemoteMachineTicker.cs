/*
 * Forwards the tick system's priority ticks and physics ticks to an assigned machine updater. It
 * registers with TickBehaviour on enable and unregisters on disable, so the updater is only ticked
 * while this component is enabled.
 */
using Framework.Tick;
using UnityEngine;

/// <summary>
/// This class actually updates the machines and updaters on ticks.
/// </summary>
internal sealed class RemoteMachineTicker : MonoBehaviour, ITickable, IPhysicallyTickable
{
    /// <summary>
    /// Needs to be assigned before the first tick, because PhysicsTick and Tick call it without a
    /// null check.
    /// </summary>
    public IMachineUpdater updater
    {
        private get; set;
    }

    public void PhysicsTick(float deltaTime)
    {
        updater.FixedTick(deltaTime);
    }

    public void Tick(float deltaTime)
    {
        updater.Tick(deltaTime);
    }

    private void OnEnable()
    {
        TickBehaviour.Instance.AddPriority(this);
        TickBehaviour.Instance.AddPhysical(this);

        // The updater may not be assigned yet at the first enable, so its OnEnable is forwarded
        // only when present.
        if (updater != null)
        {
            updater.OnEnable();
        }
    }

    private void OnDisable()
    {
        TickBehaviour.Instance.RemovePriority(this);
        TickBehaviour.Instance.RemovePhysical(this);
    }
}
