/*
 * Client command that passes a received multi-player input change to the injected input manager.
 * Inject stores the dependency, and Execute then forwards it.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    sealed class ReceivePlayerInputClientCommand : ICommand, IInjectableCommand
    {
        MultiPlayerInputChangedDependency _dependency;
        [Inject(true)] public NetworkInputRecievedManager inputRecievedManager { private get; set; }
        public ICommand Inject<T>(T dependency)
        {
            // The as cast yields null for any other dependency type, and Execute then passes that
            // null on.
            _dependency = dependency as MultiPlayerInputChangedDependency;
            return this;
        }
        public void Execute()
        {
            inputRecievedManager.InputReceived(_dependency);
        }
    }
}
