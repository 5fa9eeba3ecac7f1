/*
 * Receives three managers from the Svelto IoC container through setters whose getters are private,
 * so only this class can read what was injected.
 */
using Svelto.IoC;
using UnityEngine;

sealed internal class MachineSyncServer
{
    [Inject(true)]
    public NetworkClientPool playerManager
    {
        private get;
        set;
    }

    [Inject(true)]
    public NetworkMachineManager machineManager
    {
        private get;
        set;
    }

    [Inject(true)]
    public MachineTimeManager machineTimeManager
    {
        private get;
        set;
    }

    private IMachineUpdater _machineUpdater;

    public byte[] GetByteArray()
    {
        return null;
    }
}
