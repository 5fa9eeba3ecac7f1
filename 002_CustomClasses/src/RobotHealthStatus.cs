using Svelto.DataStructures;

/// <summary>
/// Keeps the health a robot, base or tower has left (the sum over its cubes still attached) and
/// says when it is gone.
/// </summary>
internal sealed class RobotHealthStatus
{
	public sealed class RobotStatus
	{
		public int totalHealth;
		public int remainingHealth;
	}

	public void AddNewRobot(int id, int machineId, TargetType type, FasterList<InstantiatedCube> cubes, RobotHealthStatusContainer container)
	{
		RobotStatus status = new RobotStatus();
		for (int i = 0; i < cubes.Count; i++)
			status.totalHealth += cubes[i].totalHealth;
		status.remainingHealth = status.totalHealth;

		container.SetRoboStatus(type, id, machineId, status);
	}

	public void RemoveDestroyedCubes(FasterList<InstantiatedCube> destroyedCubes, RobotStatus status)
	{
		for (int i = 0; i < destroyedCubes.Count; i++)
			status.remainingHealth -= destroyedCubes[i].totalHealth;
	}

	public void AddRespawnedCubes(FasterList<InstantiatedCube> cubes, RobotStatus status)
	{
		for (int i = 0; i < cubes.Count; i++)
			status.remainingHealth += cubes[i].totalHealth;
	}

	/// <summary>
	/// Dead once none of its cubes is left attached: losing the pilot seat cuts all of them off.
	/// </summary>
	public bool IsPlayerDead(RobotStatus status)
	{
		return status.remainingHealth <= 0;
	}
}
