using System;
using Svelto.IoC;

/// <summary>
/// Checks that the robot in the garage can go into battle: it needs a pilot seat. A robot that
/// fails is reported with the hint that explains why.
/// </summary>
internal sealed class EnterBattleChecker
{
	[Inject(true)]
	internal IMachineMap machineMap { private get; set; }

	[Inject(true)]
	internal CubeRatingData cubeRating { private get; set; }

	public event Action<HintType> FailedEnterBattle = delegate { };

	public bool IsMachineValidForBattle()
	{
		foreach (InstantiatedCube cube in machineMap.GetAllInstantiatedCubes())
		{
			if (cubeRating.IsPilotSeat(cube.CubeType))
				return true;
		}

		FailedEnterBattle(HintType.ActivateWithNoPilotSeat);
		return false;
	}
}
