/*
 * Fires the given weapon only while the game is in the Simulation state and the injected status
 * reports firing enabled for the owner; otherwise Execute does nothing.
 */
using CustomClasses;

internal sealed class FireWeaponCommand : Svelto.Command.ICommand
{
	InternalBaseWeapon _weapon;
	int _owner;

    [Svelto.IoC.Inject(true)]
	public PlayerWeaponryStatus st { private get; set; }

    public FireWeaponCommand(InternalBaseWeapon weapon, int owner)
	{
		_weapon = weapon;
		_owner = owner;
	}

	public void Execute()
	{
		if (WorldSwitching.GetGameState() != GameState.Simulation)
			return;

        if (!st.GetFiringStatus(_owner))
            return;

		_weapon.OnFireWeaponCmd();
	}
}
