/*
 * Interfaces for the framework's messaging and update plumbing. They cover an event dispatcher
 * that binds typed signals to ICommand actions, dispatcher and listener peers, an entity-system
 * engine that takes components by type, and a ticker that registers objects for normal, priority,
 * physics and late updates.
 */
using System;
using Svelto.Command;

namespace Framework.Communication.Dispatcher
{
    internal interface IEventDispatcher
    {
        void Add<T>(T signal, ICommand action);
        void Remove<T>(T signal, ICommand action);
        void Dispatch<T>(T notification);
        void Dispatch<T, U>(T signal, U notification);
        /// <summary>
        /// A single-argument call Dispatch(x) binds to Dispatch&lt;T&gt;(T notification), because
        /// C# prefers a method that applies in its normal form over this params form.
        /// </summary>
        void Dispatch<T>(T signal, params object[] notification);
    }
}

namespace Framework.Communication.PeersLinker
{
    public interface IDispatcherPeer : IPeer
    {
        event onDispatch notify;
    }

    internal interface IListenerPeer : IPeer
    {
        ICommand CanExecuteCommand(Type WithNotification);
    }

    public interface INiceDispatcherPeer : IDispatcherPeer
    {
        void AskToNotify();
    }
}

namespace Framework.ES
{
    public interface IEngine
    {
        Type[] AcceptedComponents();
        void Add(IComponent obj);
        void Remove(IComponent obj);
    }
}

namespace Framework.Tick
{
    internal interface IIntervaledTickable
    {
        void IntervaledTick(float deltaSec);
    }

    public interface ILateTickable
    {
        void LateTick(float deltaSec);
    }

    public interface IPhysicallyTickable
    {
        void PhysicsTick(float deltaSec);
    }

    public interface ITickable
    {
        void Tick(float deltaSec);
    }

    public interface ITicker
    {
        /// <summary>
        /// An ITickable can be registered in two ways, Add or AddPriority, and each way has its own
        /// remove call.
        /// </summary>
        void Add(ITickable tickable);
        void Remove(ITickable tickable);
        void AddPriority(ITickable tickable);
        void RemovePriority(ITickable tickable);
        void AddPhysical(IPhysicallyTickable tickable);
        void RemovePhysical(IPhysicallyTickable tickable);
        void AddLate(ILateTickable tickable);
        void RemoveLate(ILateTickable tickable);
    }
}
