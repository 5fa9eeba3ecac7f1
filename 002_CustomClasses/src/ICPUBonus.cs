using System;

/// <summary>
/// The bonus is an unsigned value. Subscribers receive the new value.
/// </summary>
internal interface ICPUBonus
{
    void SetCPUBonus(uint newCpuBonus);
    void OnCPUBonusChanged(Action<uint> action);

//can be called to refresh a machine's internal cpu-used tracking
    void Refresh();
}
