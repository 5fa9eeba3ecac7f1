using System;

/// <summary>
/// Register and unregister come in pairs. Unregister with the same delegate instance that was
/// registered.
/// </summary>
internal interface ICPUPower
{
    uint MaxCPU { get; }
    uint UsedCPU { get; }
    /// <param name="action"> The float is the player's engine rating percent. </param>
    void RegisterOnMaxCPUChanged(Action<uint, float> action);
    void RegisterOnUsedCPUChanged(Action<uint> action);
    void UnregisterOnMaxCPUChanged(Action<uint, float> action);
    void UnregisterOnUsedCPUChanged(Action<uint> action);
    bool IsAboveMinCPU();
}
