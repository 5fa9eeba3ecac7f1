/*
 * Holds a CPU bonus value that is loaded through a service request, and notifies subscribers
 * whenever it changes. Once dependencies are injected, it requests the value, and Refresh repeats
 * the same request. A successful answer stores the value and raises the change event, while a
 * failure shows the standard error window. SetCPUBonus stores a value directly and raises the same
 * event.
 */
using System;
using Svelto.IoC;
using Svelto.ServiceLayer;

internal sealed class CPUBonus : IInitialize, ICPUBonus
{
    public void SetCPUBonus(uint newCpuBonus)
    {
        this._cpuBonus = newCpuBonus;
        this.OnCPUBonusChange(this._cpuBonus);
    }
    public void OnDependenciesInjected()
    {
        IServiceRequest serviceRequest = this.serviceFactory.Create<ILoadCPUBonusRequest>().SetAnswer(new ServiceAnswer<uint>(new Action<uint>(this.OnLoadBonusSuccess), new Action<ServiceBehaviour>(this.OnLoadBonusFail)));
        serviceRequest.Execute();
    }
    public void OnCPUBonusChanged(Action<uint> action)
    {
        // Each added handler runs on every later change, including changes from loads already in
        // flight.
        this.OnCPUBonusChange = (Action<uint>)Delegate.Combine(this.OnCPUBonusChange, action);
    }
    private void OnLoadBonusSuccess(uint result)
    {
        this._cpuBonus = result;
        this.OnCPUBonusChange(this._cpuBonus);
    }
    private void OnLoadBonusFail(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
    public void Refresh()
    {
        IServiceRequest serviceRequest = this.serviceFactory.Create<ILoadCPUBonusRequest>().SetAnswer(new ServiceAnswer<uint>(new Action<uint>(this.OnLoadBonusSuccess), new Action<ServiceBehaviour>(this.OnLoadBonusFail)));
        serviceRequest.Execute();
    }
    /// <summary>
    /// Starts with an empty handler, so raising the event works even when nobody has subscribed.
    /// </summary>
    private event Action<uint> OnCPUBonusChange = delegate (uint a)
    {
    };
    private uint _cpuBonus;
    [Inject(true)]
    public IServiceRequestFactory serviceFactory { private get; set; }
    [Inject(true)]
    public ICPUPower cpuPower { private get; set; }
}
