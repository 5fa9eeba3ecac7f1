/*
 * Applies a rail gun charge state, received for a shooter, to that shooter's weapon on this
 * client. Execute finds the weapon object through the injected weapon list and returns early if it
 * or its RailGun component is gone. Otherwise it hands the inner rail gun to SetRailGunState,
 * which starts or stops effects and plays or stops the charging sounds. Sounds are posted only for
 * other players' guns, or for every gun during a replay.
 */
using System;
using Fabric;
using UnityEngine;
using Svelto.IoC;
using Svelto.Command;
using CustomClasses;
using RailGunState = Simulation.RailGunWeaponManager.RailGunState;

internal sealed class SetRailGunChargeStateClientCommand : ICommand, IInjectableCommand
{
    [Inject(true)] public WeaponListUtility weaponListUtility { private get; set; }
    [Inject(true)] public RailStateRemotePlayerManager railStateManager { private get; set; }
    [Inject(true)] public PlayerTeamsContainer teamsContainer { private get; set; }

    private RailGunChargeStateDependency _dependency;
    private bool _isReplay;

    public SetRailGunChargeStateClientCommand()
    {
        // Replay mode is read once, when the command is built, not on each Execute.
        _isReplay = WorldSwitching.GetGameState() == GameState.SimulationReplay;
    }

    #region ICommand implementation

    public ICommand Inject<T> (T dependency)
    {
        // A dependency of any other type leaves this null, so Execute throws on it and the
        // exception is only logged.
        _dependency = dependency as RailGunChargeStateDependency;
        return this;
    }

	public void Execute ()
    {
        try
        {
            var go = weaponListUtility.GetWeaponGameObject(_dependency.weaponGridKey, _dependency.shooter);
            if (WeaponIsDestroyed(go)) return;

            var railGun = go.GetComponentInChildren<RailGun>();
            if (WeaponIsDestroyed(railGun)) return;

            var internalRailGun = railGun.weapon as InternalRailGun;
            SetRailGunState(internalRailGun, _dependency.state);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
	}
    #endregion

    private void SetRailGunState(InternalRailGun railGun, RailGunState state)
    {
	    switch (state)
	    {
	        case RailGunState.Idle:
	            railGun.StopStatusEffect(true);
                if (!teamsContainer.IsMe(_dependency.shooter, TargetType.Player) || _isReplay)
                {
                    Fabric.EventManager.Instance.PostEvent("RailCannonLoopChargingL5", EventAction.StopSound, null, railGun.transform.gameObject);
                }
	            break;

            case RailGunState.Charging:
                // Charging is the only state passed to the rail state manager.
                railStateManager.RailGunCharging(_dependency.shooter, railGun);
                railGun.StartChargingEffect();

                // Play for other players.
                if (!teamsContainer.IsMe(_dependency.shooter, TargetType.Player) || _isReplay)
                {
                    Fabric.EventManager.Instance.PostEvent("RailCannonLoopChargingL5", EventAction.PlaySound, null, railGun.transform.gameObject);
                    Fabric.EventManager.Instance.PostEvent("RailCannonLoopChargingL5", EventAction.SetVolume, 1.0f, railGun.transform.gameObject);
                }
                break;

            case RailGunState.Charged:
                // Play for other players.
                if (!teamsContainer.IsMe(_dependency.shooter, TargetType.Player) || _isReplay)
                {
                    Fabric.EventManager.Instance.PostEvent("RailCannonChargedClickL5", EventAction.PlaySound, null, railGun.transform.gameObject);
                    // On reaching full charge, the looping charge sound is stopped and the one-off
                    // click plays instead.
                    Fabric.EventManager.Instance.PostEvent("RailCannonLoopChargingL5", EventAction.StopSound, null, railGun.transform.gameObject);
                }

                railGun.StartChargedEffect();
                break;
        }
    }

    private bool WeaponIsDestroyed(UnityEngine.Object weapon)
    {
        // Unity's overloaded equality also makes destroyed objects compare equal to null, not only
        // missing references.
        return weapon == null;
    }
}
