/*
 * Command built with a LoseType and given an injected service factory and premium membership.
 */
using Svelto.Command;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// This command triggers when the Player lose a Game in a Classic mode.
/// </summary>
[System.Obsolete]
internal sealed class AwardClassicModeLoseBonusCommand : ICommand
{
    [Inject(true)]
    public IServiceRequestFactory serviceFactory { private get; set; }
    
    LoseType _loseType;

    [Inject(true)]
    public PremiumMembership premiumMembership { private get; set; }

    public AwardClassicModeLoseBonusCommand(LoseType loseType)
    {
        _loseType = loseType;
    }

    public void Execute()
    {
    }

    void OnAwardSuccess()
    {
        
    }

    void OnAwardFail(ServiceBehaviour behaviour)
    {
        // Turns the service failure's title and body into a generic error window with a Retry
        // button that runs the behaviour's main action.
        ErrorWindow.ShowErrorWindow(new GenericErrorData(behaviour.errorTitle, behaviour.errorBody, "Retry", behaviour.MainBehaviour));
    }
}
