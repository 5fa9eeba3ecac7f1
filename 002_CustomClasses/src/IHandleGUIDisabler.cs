/// <summary>
/// Pair of notifications for the GUI being disabled and re-enabled.
/// </summary>
public interface IHandleGUIDisabler
{
    void OnGUIDisable();
    void OnGUIEnable();
}
