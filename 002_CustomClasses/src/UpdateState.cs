/// <summary>
/// Holds one pulseAR flag, given to the constructor or false by default.
/// </summary>
internal sealed class UpdateState
{
    public bool pulseAR;
    public UpdateState (bool pAR)
    {
		pulseAR = pAR;
    }

    public UpdateState()
    {
    }
}
