/// <summary>
/// Marks a behaviour that is detached and hidden before its machine's game object is destroyed.
/// </summary>
public interface IDeParentBeforeMachineObjectDestroy
{
}
