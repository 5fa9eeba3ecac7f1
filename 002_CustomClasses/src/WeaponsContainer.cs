/*
 * Stores each player machine's weapons by id under the combined player and machine lookup key.
 * Registering the same pair again replaces the earlier dictionary. Unregistering drops the keys
 * for machine ids 0 up to the player's machine count. GetWeapons throws KeyNotFoundException for a
 * pair never registered or already removed.
 */
using System.Collections.Generic;

//Weapons are registered in the WeaponsCONTAINER. 
//This goes relative to players and their internal machine id.

internal sealed class WeaponsContainer
{
    private Dictionary<int, Dictionary<uint, InstantiatedWeapon>> _weapons = new Dictionary<int, Dictionary<uint, InstantiatedWeapon>>();

    public void RegisterWeapons(int player, int machine, Dictionary<uint, InstantiatedWeapon> inputWrappers)
    {
        int lookupkey = LookupKey.GetCombinedKeyPlayer(player, machine);
        _weapons[lookupkey] = inputWrappers;
    }
    public void UnregisterWeapons(int player)
    {
        int count = CustomClasses.Simulation.MachinesContainer.GetMachineCount(TargetType.Player, player);

        for (int machine = 0; machine < count; machine++)
        {
            int lookupkey = LookupKey.GetCombinedKeyPlayer(player, machine);
            _weapons.Remove(lookupkey);
        }
    }
    public Dictionary<uint, InstantiatedWeapon> GetWeapons(int player, int machine)
    {
        int lookupkey = LookupKey.GetCombinedKeyPlayer(player, machine);
        return _weapons[lookupkey];
    }
}
