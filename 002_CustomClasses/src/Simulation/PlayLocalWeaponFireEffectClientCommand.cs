using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Another player fired a plasma cannon: its shot is played here from the reported launch
    /// point and direction, shifted by how long the message took to arrive.
    /// </summary>
    internal sealed class PlayLocalWeaponFireEffectClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public WeaponListUtility weaponListUtility { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        public CameraHelper camHelper { private get; set; }

        WeaponFireEffectDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as WeaponFireEffectDependency;
            return this;
        }

        public void Execute()
        {
            // The shooter already played its own shot.
            if (playerTeamsContainer.IsMe(_dependency.shooter, TargetType.Player))
                return;

            GameObject weaponObject = weaponListUtility.GetWeaponGameObject(_dependency.weaponGridKey, _dependency.shooter);
            if (weaponObject == null)
                return;

            BaseWeapon baseWeapon = weaponListUtility.GetComponentFromWeapon<BaseWeapon>(weaponObject);
            InternalPlasmaCannon plasmaCannon = baseWeapon != null ? baseWeapon.weapon as InternalPlasmaCannon : null;
            if (plasmaCannon == null)
                return;

            float distance = camHelper.GetDistanceFromMachine(TargetType.Player, _dependency.shooter, true);
            float timeOffset = Mathf.Max(0f, NetworkTime.FloatTime - _dependency.timeStamp);
            plasmaCannon.PerformFireEffect(false, _dependency.launchPosition, _dependency.direction, false, distance, timeOffset);
        }
    }
}
