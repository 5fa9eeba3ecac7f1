namespace Simulation
{
    /// <summary>
    /// Weapon levels with a meaning of their own.
    /// </summary>
    internal enum WeaponTier
    {
        Mega = 11
    }
}
