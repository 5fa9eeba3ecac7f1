/*
 * Command that unpacks a batch of network events and hands each one in order to the injected event
 * manager, with this command as the sender.
 */
namespace CustomClasses
{
    using System;

    using Svelto.Command;
    using Svelto.IoC;

    using Utility;

    internal sealed class MultiMessageClientCommand : ICommand, IInjectableCommand
    {
        private MultiMessageDependency _dependency;

        #region Injection

        [Inject(true)]
        public INetworkEventManagerClient eventManager { private get; set; }

        #endregion

        #region ICommand

        public ICommand Inject<T>(T dependency)
        {
            // A dependency of any other type is stored as null.
            _dependency = dependency as MultiMessageDependency;

            return this;
        }

        public void Execute()
        {
            foreach (var entry in _dependency.entries)
            {
                // Failures are logged per entry so one bad event does not stop the rest of the
                // batch from being delivered.
                try
                {
                    eventManager.ReceiveEvent<MultiMessageClientCommand>(entry.eventId, this, entry.data);
                }
                catch (Exception exception)
                {
                    Utility.Console.LogError(exception);
                }
            }
        }

        #endregion // ICommand
    }
}
