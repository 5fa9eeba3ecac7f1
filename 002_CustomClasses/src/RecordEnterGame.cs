/*
 * Sends a service request recording that the player entered a game, with multiplayer, ranked and
 * boss flags; a failed request opens the standard error window.
 */
using Svelto.IoC;
using Svelto.ServiceLayer;

internal sealed class RecordEnterGame
{
    [Inject]
    public IServiceRequestFactory serviceFactory { private get; set; }

    public void ReportEnterGame(bool isMultiplayer, bool isRanked, bool amIBoss)
    {
        // The factory builds the request from the flags; the answer is attached before Execute so
        // both callbacks are in place when it runs.
        IRecordEnterGameRequest request = serviceFactory.Create<IRecordEnterGameRequest, RecordEnterGameRequestDependency>(new RecordEnterGameRequestDependency(isMultiplayer, isRanked, amIBoss));
        request.SetAnswer(new ServiceAnswer<bool>(OnRecordComplete, OnRecordFail));
        request.Execute();
    }

    private void OnRecordComplete(bool complete)
    {

    }

    private void OnRecordFail(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
}

/// <summary>
/// Plain carrier of the three flags read by the request.
/// </summary>
internal class RecordEnterGameRequestDependency
{
    internal bool isMultiplayer;
    internal bool isRanked;
    internal bool amIBoss;

    internal RecordEnterGameRequestDependency(bool _isMultiplayer, bool _isRanked, bool _amIBoss)
    {
        isMultiplayer = _isMultiplayer;
        isRanked = _isRanked;
        amIBoss = _amIBoss;
    }
}
