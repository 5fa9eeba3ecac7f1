/*
 * A weapon component that exposes owner and machine ids, a destroyed flag and a rotation-quality
 * flag. Its update and late-update methods each take a delta time.
 */
using Framework.ES;

namespace Simulation
{
    interface IInternalWeapon : IComponent
    {
        int OwnerID { get; }
        int MachineID { get; }
        bool isDestroyed { get; }
        bool needsFullQualityRotation { get; }
        void WeaponUpdate(float deltaTime);
        void WeaponLateUpdate(float deltaTime);
    }
}
