using System;
using System.Collections.Generic;
using Framework.ES;
using Framework.Tick;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Heals the local robot while it stands inside its own team's fusion shield dome: a few times a
/// second it works out the cubes the dome repairs and sends the heal to the server.
/// </summary>
internal sealed class AlliesFusionShieldEngine : IEngine, ITickable
{
	const float SEND_RATE = 0.33f;
	const float HEALING_PER_SECOND = 1000f;
	/// <summary>
	/// Dome radius for a base of size 1.
	/// </summary>
	const float SHIELD_RADIUS_PER_SIZE = 10f;

	readonly List<ICurable> _curables = new List<ICurable>();
	readonly HashSet<int> _shieldsDown = new HashSet<int>();
	Dictionary<InstantiatedCube, int> _proposedHeal = new Dictionary<InstantiatedCube, int>();
	float _timeBeingHealed;
	AlliesFusionShield[] _shields;

	[Inject(true)]
	internal PlayerTeamsContainer teamsContainer { private get; set; }

	[Inject(true)]
	internal CubeHealingPropagator healingPropagator { private get; set; }

	[Inject(true)]
	internal FusionShieldsObserver shieldsObserver { private get; set; }

	[Inject(true)]
	internal ICommandFactory commandFactory { private get; set; }

	public Type[] AcceptedComponents()
	{
		return new Type[] { typeof(ICurable) };
	}

	public void Add(IComponent component)
	{
		ICurable curable = component as ICurable;
		if (curable == null || _curables.Contains(curable))
			return;

		if (_curables.Count == 0 && shieldsObserver != null)
			shieldsObserver.RegisterShieldEnabled(OnShieldEnabled);
		_curables.Add(curable);
	}

	public void Remove(IComponent component)
	{
		_curables.Remove(component as ICurable);
	}

	public void Tick(float deltaSec)
	{
		if (!teamsContainer.OwnIdIsRegistered() || !IsLocalPlayerInsideShield())
		{
			_timeBeingHealed = 0f;
			return;
		}

		_timeBeingHealed += deltaSec;
		if (_timeBeingHealed < SEND_RATE)
			return;

		int heal = Mathf.CeilToInt(HEALING_PER_SECOND * _timeBeingHealed);
		_timeBeingHealed = 0f;
		SendHeal(heal);
	}

	bool IsLocalPlayerInsideShield()
	{
		int localPlayerId = teamsContainer.localPlayerId;
		int team = teamsContainer.GetPlayerTeam(TargetType.Player, localPlayerId);
		if (_shieldsDown.Contains(team))
			return false;

		if (_shields == null || _shields.Length == 0)
			_shields = UnityEngine.Object.FindObjectsOfType<AlliesFusionShield>();

		for (int i = 0; i < _curables.Count; i++)
		{
			ICurable curable = _curables[i];
			if (curable.GetPlayerId() != localPlayerId || !curable.IsActive())
				continue;

			Vector3 position = curable.GetTransform().position;
			for (int s = 0; s < _shields.Length; s++)
			{
				AlliesFusionShield shield = _shields[s];
				if (shield == null || !IsAllyShield(shield, team))
					continue;
				if (Vector3.Distance(position, shield.transform.position) <= shield.size * SHIELD_RADIUS_PER_SIZE)
					return true;
			}
		}
		return false;
	}

	static bool IsAllyShield(AlliesFusionShield shield, int team)
	{
		FusionShieldController controller = shield.GetComponent<FusionShieldController>();
		return controller != null && controller.team == team;
	}

	void SendHeal(int heal)
	{
		int localPlayerId = teamsContainer.localPlayerId;
		_proposedHeal.Clear();
		healingPropagator.ComputeProposedFusionShieldHeal(TargetType.Player, localPlayerId, heal, ref _proposedHeal);
		DestructionGroup group = healingPropagator.GenerateHealingGroup(localPlayerId, _proposedHeal);
		if (group.cubes.Count == 0)
			return;

		List<HitCubeInfo> healedCubes = new List<HitCubeInfo>();
		healingPropagator.GenerateHealingGroupHitInfo(localPlayerId, group, ref healedCubes);

		HealPlayerCubesInFusionShieldCommand command = commandFactory.Build<HealPlayerCubesInFusionShieldCommand>();
		command.Inject(new HealedCubesDependency(localPlayerId, healedCubes));
		command.Execute();
	}

	void OnShieldEnabled(int team, bool enabled)
	{
		if (enabled)
			_shieldsDown.Remove(team);
		else
			_shieldsDown.Add(team);
	}
}
