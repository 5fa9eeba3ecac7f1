using System.Collections.Generic;
using Framework.Tick;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Pushes the camera's distance to a machine into the machine's parts that need it, each tick
/// while enabled.
/// </summary>
internal sealed class MachineDistanceFromCameraUpdater : MonoBehaviour, ITickable
{
    [Inject(true)]
    internal CameraHelper cameraHelper { private get; set; }

    List<IGetDistanceFromCamera> _getters = new List<IGetDistanceFromCamera>();
    Rigidbody _rigidbody;

    public void Initialize(List<IGetDistanceFromCamera> getters, Rigidbody rigidbody)
    {
        _getters = getters;
        _rigidbody = rigidbody;
    }

    void OnEnable()
    {
        TickBehaviour.Instance.Add(this);
    }

    void OnDisable()
    {
        TickBehaviour.Instance.Remove(this);
    }

    public void Tick(float deltaSec)
    {
        if (_rigidbody == null)
            return;

        float distance = cameraHelper.GetDistanceFromMachine(_rigidbody);
        for (int i = 0; i < _getters.Count; i++)
            _getters[i].distanceFromCamera = distance;
    }
}
