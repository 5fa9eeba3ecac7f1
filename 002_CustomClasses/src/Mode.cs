/// <summary>
/// Modes where Locked is an alias of Lock, both zero, and undefined is three.
/// </summary>
public enum Mode
{
    Lock,
    Free,
    LockNoKeyInput,
    undefined,
    Locked = Lock
}
