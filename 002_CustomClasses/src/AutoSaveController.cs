using System;
using System.Collections.Generic;
using Framework.Tick;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// Saves the robot being edited a short while after the last cube was added or removed, or at once
/// through SaveNow.
/// </summary>
internal sealed class AutoSaveController : ILateTickable, IInitialize
{
    const float SAVE_DELAY = 2f;

    [Inject(true)]
    internal IMachineMap machineMap { private get; set; }

    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { private get; set; }

    [Inject(true)]
    internal GaragePresenter garage { private get; set; }

    /// <summary>
    /// Gets the garage slot the robot was saved to.
    /// </summary>
    public event Action<uint> OnRobotSaveSuccess = delegate { };

    bool _dirty;
    bool _saving;
    float _timeSinceChange;
    uint _savingSlot;
    Action _onSaved;

    public void OnDependenciesInjected()
    {
        machineMap.OnAddCubeAt += OnMachineChanged;
        machineMap.OnRemoveCubeAt += OnMachineChanged;
    }

    /// <summary>
    /// Runs onComplete once the robot is saved; straight away when nothing changed since the last
    /// save.
    /// </summary>
    public void SaveNow(Action onComplete)
    {
        if (_dirty || _saving)
        {
            _onSaved += onComplete;
            if (!_saving)
                Save();
        }
        else if (onComplete != null)
            onComplete();
    }

    public void LateTick(float deltaSec)
    {
        if (!_dirty || _saving)
            return;

        _timeSinceChange += deltaSec;
        if (_timeSinceChange >= SAVE_DELAY)
            Save();
    }

    void OnMachineChanged(Byte3 gridPos, MachineCell cell)
    {
        _dirty = true;
        _timeSinceChange = 0f;
    }

    void Save()
    {
        _saving = true;
        _dirty = false;
        _savingSlot = garage.currentGarageSlot;

        MachineModel model = MachineModel.BuildMachineModelFromCubeList(new List<InstantiatedCube>(machineMap.GetAllInstantiatedCubes()).ToArray());
        ISaveMachineRequest request = serviceFactory.Create<ISaveMachineRequest, SaveMachineDependency>(new SaveMachineDependency(model));
        request.SetAnswer(new ServiceAnswer(OnSaveSuccess, OnSaveFailed));
        request.Execute();
    }

    void OnSaveSuccess()
    {
        _saving = false;
        OnRobotSaveSuccess(_savingSlot);

        Action onSaved = _onSaved;
        _onSaved = null;
        if (onSaved != null)
            onSaved();
    }

    void OnSaveFailed(ServiceBehaviour behaviour)
    {
        _saving = false;
        _dirty = true;
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
}
