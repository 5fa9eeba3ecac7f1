/// <summary>
/// Invokes every OnBattleEnded handler with the result and logs any exception, which stops the
/// remaining handlers. It then drops all subscribers, so each must subscribe again.
/// </summary>
internal sealed class BattleEndReporter
{
    public event OnBattleEndedEvent OnBattleEnded;

    internal void Dispatch(bool isVictory)
    {
        try
        {
            OnBattleEnded?.Invoke(isVictory);
        }
        catch (System.Exception e)
        {
            Utility.Console.LogError("Error in BattleEndReporter.");
            Utility.Console.LogError(e);
        }
        OnBattleEnded = null;
    }
}
