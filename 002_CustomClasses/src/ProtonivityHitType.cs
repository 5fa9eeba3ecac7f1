/// <summary>
/// Small or large hit, numbered zero and one.
/// </summary>
public enum ProtonivityHitType
{
    Small,
    Large
}
