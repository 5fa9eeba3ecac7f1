/// <summary>
/// Effect that is ticked with a delta time and reports whether it is enabled.
/// </summary>
public interface ISuspensionEffect
{
    bool enabled { get; }

    void OnTick(float deltaTime);
}
