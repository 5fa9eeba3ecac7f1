using System;
using Svelto.IoC;

/// <summary>
/// Whether the cube launcher may place a cube in the garage robot: the player must have one left,
/// a robot has one driving seat and carries one weapon type. Each refusal is announced.
/// </summary>
internal sealed class CubeLauncherPermission
{
	public event Action<CubeTypeID> AttemptPlaceCubeNoneLeft = delegate { };
	public event Action AttemptPlaceDuplicateDrivingSeat = delegate { };
	public event Action AttemptPlaceMoreThanOneGunType = delegate { };

	[Inject(true)] internal ICubeInventory cubeInventory { private get; set; }
	[Inject(true)] internal IMachineMap machineMap { private get; set; }
	[Inject(true)] internal CubeRatingData cubeRating { private get; set; }
	[Inject(true)] internal CubeCatalog cubeCatalog { private get; set; }

	public bool CanPlace(CubeTypeID cubeId)
	{
		if (cubeInventory.GetCubeLeftCount(cubeId) == 0)
		{
			AttemptPlaceCubeNoneLeft(cubeId);
			return false;
		}

		bool isSeat = cubeRating.IsPilotSeat(cubeId);
		WeaponCategory weapon = InstantiatedWeapon.GetWeaponType(cubeId.ID, cubeCatalog);
		foreach (InstantiatedCube cube in machineMap.GetAllInstantiatedCubes())
		{
			if (isSeat && cubeRating.IsPilotSeat(cube.CubeType))
			{
				AttemptPlaceDuplicateDrivingSeat();
				return false;
			}

			if (weapon == WeaponCategory.NotAWeapon)
				continue;

			WeaponCategory placedWeapon = InstantiatedWeapon.GetWeaponType(cube.CubeType.ID, cubeCatalog);
			if (placedWeapon != WeaponCategory.NotAWeapon && placedWeapon != weapon)
			{
				AttemptPlaceMoreThanOneGunType();
				return false;
			}
		}
		return true;
	}
}
