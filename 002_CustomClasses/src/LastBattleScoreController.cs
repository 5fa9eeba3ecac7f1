using System.Collections;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// Posts the last battle's score on entering the mothership and, when it moved the player up a
/// leaderboard range, plays the range-up widget. isReady is false while either is in progress.
/// </summary>
internal sealed class LastBattleScoreController
{
    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { private get; set; }

    internal RangeUpWidget rangeUpWidget { private get; set; }

    public bool isReady { get; private set; }

    BattleScoreServiceAnswer _lastAnswer;

    public void RequestData()
    {
        isReady = false;

        IAddBattleScoreRequest request = serviceFactory.Create<IAddBattleScoreRequest>();
        request.SetAnswer(new ServiceAnswer<BattleScoreServiceAnswer>(answer =>
        {
            _lastAnswer = answer;
            Utility.Console.Log(string.Format("[{0}] Last battle score {1}, range {2} to {3}", GetType(), answer.lastBattleScore, answer.oldRange, answer.newRange));
            isReady = true;
        }, behaviour =>
        {
            isReady = true;
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }));
        request.Execute();
    }

    public void ShowNewRangeInLeaderboards()
    {
        if (_lastAnswer == null || _lastAnswer.newRange <= _lastAnswer.oldRange || rangeUpWidget == null)
            return;

        isReady = false;
        rangeUpWidget.SetValues(_lastAnswer.oldRange, _lastAnswer.newRange);
        rangeUpWidget.PlayShowAnimations();
        TaskRunner.Instance.Run(WaitForWidgetClosed());
    }

    IEnumerator WaitForWidgetClosed()
    {
        while (rangeUpWidget != null && rangeUpWidget.IsActive())
            yield return null;

        isReady = true;
    }
}
