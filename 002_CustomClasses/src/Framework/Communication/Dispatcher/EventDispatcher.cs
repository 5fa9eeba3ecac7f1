/*
 * Maps signal objects to lists of commands and runs them on dispatch. Add appends a command under
 * a signal key. Each Dispatch overload looks the signal up and executes every command stored under
 * it, in registration order. The two overloads that take a notification first hand it to commands
 * implementing IInjectableCommand or IMultiInjectableCommand, so injection always comes before
 * Execute. Signals are dictionary keys compared by equality, so value-type signals such as enum
 * members match by value.
 */
using System.Collections.Generic;
using Svelto.Command;
using Svelto.DataStructures;

namespace Framework.Communication.Dispatcher
{
    class EventDispatcher : IEventDispatcher
    {
        /// <summary>
        /// Nothing checks for duplicates, so a command added twice under the same signal is stored
        /// twice and runs twice per dispatch.
        /// </summary>
        Dictionary<object, FasterList<ICommand>> _eventTable = new Dictionary<object, FasterList<ICommand>>();

        public void Add<T>(T signal, ICommand action)
        {
            FasterList<ICommand> actionList;

            if (_eventTable.TryGetValue(signal, out actionList))
                    actionList.Add(action);
            else
                _eventTable.Add(signal, new FasterList<ICommand>(1) { action });
        }

        public void Remove<T>(T signal, ICommand action)
        {
            if (_eventTable.ContainsKey(signal))
            {
                _eventTable[signal].Remove(action);

                if (_eventTable[signal] == null)
                    _eventTable.Remove(signal);
            }
        }

        public void Dispatch<T, U>(T signal, U notification)
        {
            FasterList<ICommand> actionList;

            if (_eventTable.TryGetValue(signal, out actionList))
            {
                foreach (var action in actionList)
                {
                    // A command implementing both interfaces gets only the single-value Inject;
                    // the multi form receives a one-element array wrapping the notification.
                    var injectableAction = action as IInjectableCommand;
                    if (injectableAction != null)
                        injectableAction.Inject(notification);
                    else
                    {
                        var multiInjectable = action as IMultiInjectableCommand;
                        if (multiInjectable != null)
                            multiInjectable.Inject(new object[] { notification });
                    }

                    action.Execute();
                }
            }
        }

        public void Dispatch<T>(T signal, params object[] notification)
        {
            FasterList<ICommand> actionList;

            if (_eventTable.TryGetValue(signal, out actionList))
            {
                // The count and the array are read once, so commands added while this dispatch
                // runs are not executed until the next dispatch.
                int count = actionList.Count;
                var array = actionList.ToArrayFast();
                for (int i = 0; i < count; i++)
                {
                    ICommand action = array[i];
                    var injectableAction = action as IInjectableCommand;
                    // Single-value injectables receive only the first notification, so at least
                    // one must be passed whenever such a command is registered; any further values
                    // reach only IMultiInjectableCommand.
                    if (injectableAction != null)
                        injectableAction.Inject(notification[0]);
                    else
                    {
                        var multiInjectable = action as IMultiInjectableCommand;
                        if (multiInjectable != null)
                            multiInjectable.Inject(notification);
                    }

                    action.Execute();
                }
            }
        }

        public void Dispatch<T>(T signal)
        {
            FasterList<ICommand> actionList;

            if (_eventTable.TryGetValue(signal, out actionList))
            {
                int count = actionList.Count;
                var array = actionList.ToArrayFast();
                for (int i = 0; i < count; i++)
                {
                    ICommand action = array[i];
                    action.Execute();
                }
            }
        }
    }
}
