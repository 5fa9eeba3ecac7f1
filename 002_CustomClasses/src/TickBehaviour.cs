using Framework.Tick;
using Framework.Tick.Internal;
using UnityEngine;

/// <summary>
/// Runs the game's tickables from the engine's frame loop: priority then normal tickables in
/// Update, physical ones in FixedUpdate and late ones in LateUpdate, each with that step's delta
/// time. The one instance lives on the ticker's object and is reached through Instance; once
/// destroyed it compares equal to null, but scripts torn down with the same scene still reach it to
/// deregister.
/// </summary>
public sealed class TickBehaviour : MonoBehaviour, ITicker
{
    public static TickBehaviour Instance { get; private set; }

    readonly TickableHandler<ITickable> _priorityTickables = new TickableHandler<ITickable>();
    readonly TickableHandler<ITickable> _tickables = new TickableHandler<ITickable>();
    readonly TickableHandler<IPhysicallyTickable> _physicalTickables = new TickableHandler<IPhysicallyTickable>();
    readonly TickableHandler<ILateTickable> _lateTickables = new TickableHandler<ILateTickable>();

    void Awake()
    {
        Instance = this;
    }

    public void Add(ITickable tickable) { _tickables.Add(tickable); }
    public void Remove(ITickable tickable) { _tickables.Remove(tickable); }
    public void AddPriority(ITickable tickable) { _priorityTickables.Add(tickable); }
    public void RemovePriority(ITickable tickable) { _priorityTickables.Remove(tickable); }
    public void AddPhysical(IPhysicallyTickable tickable) { _physicalTickables.Add(tickable); }
    public void RemovePhysical(IPhysicallyTickable tickable) { _physicalTickables.Remove(tickable); }
    public void AddLate(ILateTickable tickable) { _lateTickables.Add(tickable); }
    public void RemoveLate(ILateTickable tickable) { _lateTickables.Remove(tickable); }

    // Lists are walked from the end, so a tickable that removes itself while ticking does not
    // make the next one skip its turn.
    void Update()
    {
        float deltaTime = Time.deltaTime;

        for (int i = _priorityTickables.Count - 1; i >= 0; i--)
            if (i < _priorityTickables.Count)
                _priorityTickables.Get(i).Tick(deltaTime);

        for (int i = _tickables.Count - 1; i >= 0; i--)
            if (i < _tickables.Count)
                _tickables.Get(i).Tick(deltaTime);
    }

    void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;

        for (int i = _physicalTickables.Count - 1; i >= 0; i--)
            if (i < _physicalTickables.Count)
                _physicalTickables.Get(i).PhysicsTick(deltaTime);
    }

    void LateUpdate()
    {
        float deltaTime = Time.deltaTime;

        for (int i = _lateTickables.Count - 1; i >= 0; i--)
            if (i < _lateTickables.Count)
                _lateTickables.Get(i).LateTick(deltaTime);
    }
}
