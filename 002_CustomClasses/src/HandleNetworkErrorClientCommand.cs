/*
 * Reports a network connection error to the injected BonusManager each time the command executes.
 */
using Simulation;
using Svelto.Command;
using Svelto.IoC;

internal sealed class HandleNetworkErrorClientCommand : ICommand
{
    [Inject(true)] internal BonusManager bonusFlushManager { private get; set; }

    public void Execute()
    {
        bonusFlushManager.ConnectionError();
    }
}
