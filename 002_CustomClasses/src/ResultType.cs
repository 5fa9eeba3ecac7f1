/// <summary>
/// Three result kinds, win, loss and destroyed, numbered zero to two.
/// </summary>
public enum ResultType
{
    Win,
    Loss,
    Destroyed
}
