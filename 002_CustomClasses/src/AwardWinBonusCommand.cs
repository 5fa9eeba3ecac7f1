using Svelto.Command;
using Svelto.IoC;
using Svelto.ServiceLayer;


/// <summary>
/// This command triggers when the Player win a Game.
/// It triggers the Request through the ServiceFactory and returns an answer with the Result of the Request. 
/// </summary>
internal sealed class AwardWinBonusCommand : ICommand
{
    uint _myTier;

    [Inject(true)]
    public IServiceRequestFactory serviceFactory { private get; set; }

    [Inject(true)]
    public PremiumMembership premiumMembership { private get; set; }

    public void Execute()
    {
        // The tier is captured when the request is sent, so the analytics call reports that value
        // even if the tier changes before the answer arrives.
        _myTier = LobbyClientUnity.GetMyTier();
        var request = serviceFactory.Create<IReportWinRequest>();
        request.SetAnswer(new ServiceAnswer<uint>(OnAwardSuccess, OnAwardFail));
        request.Execute();
    }

    void OnAwardSuccess(uint reward)
    {
        // Reports the server's reward together with the tier and subscription state.
        AnalyticsEvent.BI_AwardRPWin(reward, _myTier, premiumMembership.hasSubscription);
    }

    void OnAwardFail(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowErrorWindow(new GenericErrorData(behaviour.errorTitle, behaviour.errorBody, "Retry", behaviour.MainBehaviour));
    }
}
