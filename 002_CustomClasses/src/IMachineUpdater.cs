/// <summary>
/// Machine updater with fixed and regular ticks, a ping input, a current time and an enable hook.
/// </summary>
public interface IMachineUpdater
{
    float GetCurrentTime();
    void SetPing(float ping);
    void FixedTick(float deltaTime);
    void Tick(float deltaTime);
    void OnEnable();
}
