using UnityEngine;

namespace Framework.Tick
{
    /// <summary>
    /// The ticker a system root is built with. It puts a TickBehaviour on an object of the scene,
    /// unless one is there already, and registers tickables there, so the engine's frame loop
    /// ticks them.
    /// </summary>
    public sealed class UnityTicker : ITicker
    {
        readonly TickBehaviour _behaviour;

        public UnityTicker()
        {
            _behaviour = TickBehaviour.Instance;

            if (_behaviour == null)
            {
                _behaviour = new GameObject("TickBehaviour").AddComponent<TickBehaviour>();
            }
        }

        public void Add(ITickable tickable) { _behaviour.Add(tickable); }
        public void Remove(ITickable tickable) { _behaviour.Remove(tickable); }
        public void AddPriority(ITickable tickable) { _behaviour.AddPriority(tickable); }
        public void RemovePriority(ITickable tickable) { _behaviour.RemovePriority(tickable); }
        public void AddPhysical(IPhysicallyTickable tickable) { _behaviour.AddPhysical(tickable); }
        public void RemovePhysical(IPhysicallyTickable tickable) { _behaviour.RemovePhysical(tickable); }
        public void AddLate(ILateTickable tickable) { _behaviour.AddLate(tickable); }
        public void RemoveLate(ILateTickable tickable) { _behaviour.RemoveLate(tickable); }
    }
}
