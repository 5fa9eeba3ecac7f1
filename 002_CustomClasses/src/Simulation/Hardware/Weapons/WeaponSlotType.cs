namespace Simulation.Hardware.Weapons
{
    /// <summary>
    /// The weapon slot a healing or respawn came from; None for one that came from no weapon.
    /// </summary>
    internal enum WeaponSlotType
    {
        None
    }
}
