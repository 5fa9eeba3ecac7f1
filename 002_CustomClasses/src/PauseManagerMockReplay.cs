/// <summary>
/// IPauseManager whose Pause does nothing, leaving the time scale untouched.
/// </summary>
internal sealed class PauseManagerMockReplay : IPauseManager
{
    public void Pause(bool pause)
    {
    }
}
