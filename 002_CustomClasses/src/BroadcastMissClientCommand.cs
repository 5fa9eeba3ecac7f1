using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Tells the server where a shot of the local player landed, so the others can show the impact.
/// Populate sets the shot before each Execute; the command is reused.
/// </summary>
internal sealed class BroadcastMissClientCommand : ICommand
{
    [Inject(true)]
    public INetworkEventManagerClient eventManagerClient { private get; set; }

    FireMissDependency _dependency;

    public void Populate(Vector3 hitPoint, bool hit, InternalBaseWeapon weapon, int shooter, int machineId, bool hitSelf, TargetType targetType, Vector3 normal)
    {
        _dependency = new FireMissDependency(shooter, machineId, weapon.gridPos, hitPoint, hit, hitSelf, NetworkTime.FloatTime, targetType, normal);
    }

    public void Execute()
    {
        eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.FireMiss, _dependency);
    }
}
