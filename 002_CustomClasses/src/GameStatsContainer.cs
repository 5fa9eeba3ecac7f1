/*
 * Holds per-team match multipliers, which are set to 1 or 0 on injection, and tells subscribers
 * through DispatchUpdate when they change.
 */
using System;
using Svelto.IoC;

internal sealed class GameStatsContainer : IInitialize
{
	internal event Action OnGameStatsUpdated;

	public void OnDependenciesInjected()
	{
		this.protonivity[0] = 1f;
		this.protonivity[1] = 1f;
		this.respawnReduction[0] = 0;
		this.respawnReduction[1] = 0;
		this.fusionShieldHealMult = 1f;
		this.baseDamageMult = 1f;
	}

	/// <summary>
	/// Teams 0 and 1 get their own value, multiplied by baseDamageMult when the target is a team
	/// base. Team number 250 gets the sum of both teams' values, and any other number gets 1.
	/// </summary>
	public float GetProtonivityForTeam(TargetType target, int teamnum)
	{
		switch (teamnum)
		{
		case 0:
			if (target == TargetType.TeamBase)
			{
				return this.protonivity[teamnum] * this.baseDamageMult;
			}
			return this.protonivity[teamnum];
		case 1:
			if (target == TargetType.TeamBase)
			{
				return this.protonivity[teamnum] * this.baseDamageMult;
			}
			return this.protonivity[teamnum];
		default:
			if (teamnum != 250)
			{
				return 1f;
			}
			return this.protonivity[0] + this.protonivity[1];
		}
	}


	internal void DispatchUpdate()
	{
		if (this.OnGameStatsUpdated != null)
		{
			this.OnGameStatsUpdated();
		}
	}

	internal float[] protonivity = new float[2];

	internal int[] respawnReduction = new int[2];

	internal float fusionShieldHealMult;

	internal float baseDamageMult;
}
