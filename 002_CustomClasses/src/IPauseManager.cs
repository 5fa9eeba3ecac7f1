/// <summary>
/// Pauses or resumes depending on a single bool argument.
/// </summary>
internal interface IPauseManager
{
    void Pause(bool pause);
}
