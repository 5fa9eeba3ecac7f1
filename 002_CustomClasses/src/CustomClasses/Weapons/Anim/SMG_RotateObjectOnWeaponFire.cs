/*
 * Ties the fire rotation to Config.Current.Animations.EnableSMGCylinderRotationOnShoot, which the
 * base class checks in OnEnable and OnDisable.
 */
using UnityEngine;

namespace CustomClasses.Weapons.Anim
{
    public class SMG_RotateObjectOnWeaponFire : RotateObjectOnWeaponFire
    {
        protected override bool IsEnabledByConfig
        {
            get
            {
                return Config.Current.Animations.EnableSMGCylinderRotationOnShoot;
            }
        }
    }
}
