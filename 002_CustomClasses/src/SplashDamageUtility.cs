/*
 * Works out, for an explosion sphere, which enemy machines, team bases and fusion towers take
 * splash damage and which of their cubes is hit. The result is one Target (cube and distance) per
 * owner id in a HitResult. SplashDamageCubes starts from the physics colliders the sphere overlaps
 * and steps a grid line from the centre toward each one. For overlapped player machines still left
 * without a cube, it falls back to SplashDamageCubesToCOM, which aims at the machine's centre of
 * mass. SplashDamageCubesNew instead walks the live player, tower and base lists, drops allies and
 * the directly hit target, and tests the nearest cubes of each close machine. Both public splash
 * methods replace hitResult's dictionaries first, and all three reuse one static grid-check input
 * and output pair.
 */
using System.Collections.Generic;
using System.Linq;
using Svelto.IoC;
using UnityEngine;


internal class SplashDamageUtility
{
    /// <summary>
    /// Set by the injection container; the getters are private, so only this class reads these.
    /// </summary>
    [Inject(true)]
    public MachineRootContainer     machineRootContainer { private get; set; }
    [Inject(true)]
    public RigidbodyDataContainer   rigidbodyDataContainer { private get; set; }
    [Inject(true)]
    public NetworkMachineManager    machineManager { private get; set; }
    [Inject(true)]
    public LivePlayersContainer     livePlayersContainer { private get; set; }
    [Inject(true)]
    public PlayerTeamsContainer     playerTeamsContainer { private get; set; }
    [Inject(true)]
    public CustomClasses.Simulation.MachinesContainer machinesContainer { private get; set; }
    [Inject(true)]
    public MachineInfoContainer machineInfos { private get; set; }
	[Inject(true)]
	public CubeRatingData cubeRating { private get; set; }


	/// <summary>
	/// Candidate target in SplashDamageCubesNew; equality and hash use lookupKey only, so the
	/// HashSet there keeps one entry per key even if id or type differ.
	/// </summary>
	private class PlayerInfo
	{
		public int playerId;
		public TargetType targetType;
		public int lookupKey;

		public PlayerInfo(int id, TargetType targetType, int lookupKey)
		{
			this.playerId = id;
			this.targetType = targetType;
			this.lookupKey = lookupKey;
		}

		public override bool Equals(object obj)
		{
			PlayerInfo other = obj as PlayerInfo;

			if (other == null)
				return false;

			return lookupKey == other.lookupKey;
		}

		public override int GetHashCode()
		{
			return lookupKey;
		}
	}

	/// <summary>
	/// Output of a splash call: each dictionary is keyed by owner id (player, tower or base) and
	/// holds at most one Target per id.
	/// </summary>
	internal class HitResult
	{
		public Dictionary<int, Target> players = new Dictionary<int, Target>();
		public Dictionary<int, Target> teamBases = new Dictionary<int, Target>();
		public Dictionary<int, Target> fusionTowers = new Dictionary<int, Target>();
	}

	internal class Target
    {
        public InstantiatedCube cube;
        public float distance;
    }

    internal struct Sphere
    {
        public Vector3 position;
        public float radius;
    }

	/// <summary>
	/// Layers that block splash line of sight in HasLineOfSight: props, terrain and the fusion
	/// shield.
	/// </summary>
	public int RAYCAST = 1 << GameLayers.PROPS | 1 << GameLayers.TERRAIN | 1 << GameLayers.FUSION_SHIELD;
	/// <summary>
	/// Collider layers SplashDamageCubes overlaps for the local player or in multiplayer; the next
	/// mask swaps machine and AI colliders for local-player colliders when an AI shoots in single
	/// player.
	/// </summary>
	public int explosionLayer = 1 << GameLayers.AICOLLIDERS | 1 << GameLayers.MCOLLIDERS | 1 << GameLayers.TEAM_BASE | 1 << GameLayers.FUSION_TOWER;
	public int explosionLayerSinglePlayerAI = 1 << GameLayers.LOCAL_PLAYER_COLLIDERS | 1 << GameLayers.TEAM_BASE | 1 << GameLayers.FUSION_TOWER;


	/// <summary>
	/// Static and shared by every instance: each Populate overwrites the input and each grid check
	/// overwrites the result, so a result must be read before the next check starts.
	/// </summary>
	static GridAllignedLineCheck.GridAlignedCheckDependency _gridAlignedCheckDependency = new GridAllignedLineCheck.GridAlignedCheckDependency();
	static GridAllignedLineCheck.GridAlignedHitResult _gridAlignedCheckResult = new GridAllignedLineCheck.GridAlignedHitResult();


	/// <summary>
	/// Returns the grid position unchanged; the cube id does not alter it.
	/// </summary>
	private Int3 GetModifiedGridPos(uint cubeId, Int3 gridPos)
	{
		return gridPos;
	}

	public void SplashDamageCubesNew(
        int shooterId,
        Sphere sphere,
		Vector3 hitNormal,
		ref HitResult hitResult,
        bool hitDirectCube,
        TargetType hitTargetType,
        int directHitPlayerId
    )
    {
        Vector3 hitPoint = sphere.position;
        // Working radius is 10% larger than the sphere, so a radius of 2 gives 2.2; it feeds the
        // distance tests but not the grid line check, which uses sphere.radius.
        float  sphereRadiusTemp = sphere.radius * 1.1f;

		HashSet<PlayerInfo> playerInfos = new HashSet<PlayerInfo>();
        // Replaced rather than cleared, so dictionaries the caller held from an earlier call are
        // left as they were.
        hitResult.players = new Dictionary<int, Target>();
        hitResult.teamBases = new Dictionary<int, Target>();
        hitResult.fusionTowers = new Dictionary<int, Target>();

        //Go through every player and make a list of possible targets
        List<int> players = livePlayersContainer.GetLivePlayers(TargetType.Player);
        foreach (int player in players)
        {
            // The directly hit machine is skipped only when both its type and id match; every
            // other live, non-allied player becomes a candidate.
            if (hitTargetType != TargetType.Player || directHitPlayerId != player)
            {
				if (!playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, player, shooterId))
                {
					PlayerInfo info = new PlayerInfo(player, TargetType.Player, LookupKey.GetCombinedKeyPlayer(player, machinesContainer.GetActiveMachineId(TargetType.Player, player)));
					playerInfos.Add(info);
				}
            }
        }
        players = livePlayersContainer.GetLivePlayers(TargetType.FusionTower);
        foreach (int player in players)
        {
            if (hitTargetType != TargetType.FusionTower || directHitPlayerId != player)
            {
                // Towers and bases are team-checked against the shooter as a player, and their
                // lookup key uses machine id 0.
                if (!playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.FusionTower, player, TargetType.Player, shooterId))
                {
					PlayerInfo info = new PlayerInfo(player, TargetType.FusionTower, LookupKey.GetCombinedKey(TargetType.FusionTower, player, 0));
					playerInfos.Add(info);
				}
            }
        }
		players = livePlayersContainer.GetLivePlayers(TargetType.TeamBase);
		foreach (int player in players)
		{
			if (hitTargetType != TargetType.TeamBase || directHitPlayerId != player)
			{
				if (!playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.TeamBase, player, TargetType.Player, shooterId))
				{
					PlayerInfo info = new PlayerInfo(player, TargetType.TeamBase, LookupKey.GetCombinedKey(TargetType.TeamBase, player, 0));
					playerInfos.Add(info);
				}
			}
		}


		//Go through machines 
		foreach (PlayerInfo info in playerInfos)
        {
            //find the rigidbody (a machine), and if it is close enough, start processing
            Rigidbody rb = rigidbodyDataContainer.GetRigidBodyDataLookupKey(info.lookupKey);
            MachineInfo machineInfo = machineInfos.GetMachineInfoLookupKey(info.lookupKey);
			Vector3 comWorldPos = rb.worldCenterOfMass + Vector3.up * 0.125f;

			MachineScale.MachineScaleData machineScaleData = MachineScale.Get(info.targetType);
			// Broad test: with working radius 2.2 and MachineSize 1, the raised centre of mass
			// must lie within 4.4 + 3 = 7.4 units, otherwise no cube on the machine is examined.
			if (Vector3.Distance(comWorldPos, hitPoint) < sphereRadiusTemp * 2f + machineInfo.MachineSize * 3f)
            {
				//Find all cubes on the machine, sort them by distance to the explosion
				IMachineMap machineMap = machineManager.GetMachineMapLookupKey(info.lookupKey);
				Quaternion rbRotation = rb.transform.rotation;
				Vector3 rbPosition = rb.transform.position;
				// Remaining cubes sorted nearest first, with world positions built from the
				// rigidbody's current rotation and position.
				var cubesByDistance =	machineMap
												.GetRemainingCubes()
												.OrderBy(x => Vector3.Distance(hitPoint, GridScaleUtility.GetCubeWorldPosition(rbRotation, rbPosition, GetModifiedGridPos((uint)x.CubeType, new Int3(x.gridPos)), machineScaleData)))
												.ToList();

				//limit number of cubes we are checking
				int numCubesToProcess = cubesByDistance.Count / 4;	//1/4 of count at max
				// Integer division: 10 cubes give 2, while 3 cubes give 0, which is raised to 1
				// here.
				if (numCubesToProcess == 0 && cubesByDistance.Count > 0)
					numCubesToProcess = 1;

				// The bound is read on each pass, so raising numCubesToProcess inside the loop
				// reaches further down the list; the loop stops at the first cube that passes,
				// giving each machine at most one Target.
				for (int iCube = 0; iCube < numCubesToProcess; iCube++)
                {
					InstantiatedCube cube = cubesByDistance[iCube];

					if (cube.persistentCubeData.category == CubeCategory.Cosmetic)
				    {
					    continue;	//ignore cosmetic cubes
				    }

					if (cubeRating.IsPilotSeat(cube.CubeType))
				    {
					    // When only one cube was allowed and it is a pilot seat, the limit rises
					    // to 2 so the next nearest cube is tried; this happens at most once, and
					    // cosmetic cubes never extend the limit.
					    if (numCubesToProcess < cubesByDistance.Count && numCubesToProcess == 1)
					        numCubesToProcess++;
					    continue;	//ignore pilot seats
				    }

					Int3 modifiedGridPos = GetModifiedGridPos((uint)cube.CubeType, new Int3(cube.gridPos));

					Vector3 cubeWorldPos = GridScaleUtility.GetCubeWorldPosition(modifiedGridPos, rb, machineScaleData);

					float distanceToPoint = Vector3.Distance(hitPoint, cubeWorldPos);

					// The cube must lie within the working radius plus a fifth of MachineSize. A
					// line must also be clear of RAYCAST layers, running from the hit point pushed
					// along the normal by max(10% of working radius, 0.1) to 0.25 above the cube.
					if (distanceToPoint < sphereRadiusTemp + machineInfo.MachineSize * 0.2f && HasLineOfSight(hitPoint + hitNormal * Mathf.Max(sphereRadiusTemp * 0.1f, 0.1f), cubeWorldPos + Vector3.up * 0.25f))
                    { 
						Vector3 dir = cubeWorldPos - hitPoint;

						// A grid line from the hit point toward the candidate finds the first cube
						// actually in the way, which becomes the target unless it is a pilot seat.
						_gridAlignedCheckDependency.Populate(
							hitPoint, rb, hitPoint, dir.normalized, sphere.radius, machineMap, info.targetType, null);

						if (GridAllignedLineCheck.GetCubeInGridStepLine(_gridAlignedCheckDependency,
							ref _gridAlignedCheckResult))
						{
							InstantiatedCube cubeActual = machineMap.GetCellAt(_gridAlignedCheckResult.hitGridPos).info;
							if (!cubeRating.IsPilotSeat(cubeActual.CubeType))
								cube = cubeActual;
							// Position and distance are taken from the cell the grid line hit,
							// even when the candidate cube is kept.
							cubeWorldPos = GridScaleUtility.GetCubeWorldPosition(_gridAlignedCheckResult.hitGridPos, rb, machineScaleData);
							distanceToPoint = Vector3.Distance(hitPoint, cubeWorldPos);
						}


						Target target = new Target();
						target.cube = cube;
						target.distance = distanceToPoint;
						switch (info.targetType)
						{
							case TargetType.TeamBase:
								hitResult.teamBases[info.playerId] = target;
								break;
							case TargetType.FusionTower:
								hitResult.fusionTowers[info.playerId] = target;
								break;
							case TargetType.Player:
								hitResult.players[info.playerId] = target;
								break;
						}
						break;
                    }
                }
            }
        }
    }
	/// <summary>
	/// True when nothing on the RAYCAST layers lies between the two points.
	/// </summary>
	private bool HasLineOfSight(Vector3 hitPoint, Vector3 target)
	{
		return (!Physics.Linecast(hitPoint, target, RAYCAST));
	}

    public void SplashDamageCubes(int shooterId, Sphere sphere, ref HitResult hitResult, bool hitDirectCube, TargetType hitTargetType, int directHitPlayerId)
    {
        // Player ids whose colliders the sphere overlapped, added before the grid check, so
        // players the check misses still get the centre-of-mass fallback.
        HashSet<int> playersHitDone = new HashSet<int>();
        // Kept per machine, so each target keeps the nearest of its cubes that the colliders reach.
        Dictionary<int, float> minDistance = new Dictionary<int, float>();

        hitResult.players = new Dictionary<int, Target>();
        hitResult.teamBases = new Dictionary<int, Target>();
        hitResult.fusionTowers = new Dictionary<int, Target>();

        Vector3 pos = sphere.position;

		int layerMask = explosionLayer;
		if (!WorldSwitching.IsMultiplayer() && shooterId != 0) //its not a multiplayer level, is not the local player, therefore we are dealing with an AI, who has a different
			layerMask = explosionLayerSinglePlayerAI;  //splash sphere.

		// One machine can own several overlapped colliders; each is traced, and minDistance keeps
		// the nearest hit cube per machine.
		foreach (Collider collider in Physics.OverlapSphere(pos, sphere.radius, layerMask))
        {
            Transform transform = collider.transform;
            Vector3 centerTransformed;

            // Aim point is the box centre in world space for box colliders and the bounds centre
            // otherwise, stored as an offset from the explosion centre.
            if (collider is BoxCollider)
                centerTransformed = transform.TransformPoint((collider as BoxCollider).center) - pos;
            else
                centerTransformed = collider.bounds.center - pos;

            // The layer index maps to a target type; only destructible types go on.
            TargetType type = LayerToTargetType.Types[transform.gameObject.layer];

            if (LayerToTargetType.IsTargetDestructible(type))
            {
                GameObject board = GameUtility.GetMachineBoard(transform);
                int player = machineRootContainer.GetPlayerFromRoot(type, board);
                int machineID = machineRootContainer.GetMachineIdFromRoot(type, board);

                // A root with no owner or machine id is logged and skipped rather than ending the
                // whole splash.
                if (player == -1 || machineID == -1)
                {
                    Utility.Console.LogError(string.Format("Tried to deal splash damage to invalid object {0}", board));
                    continue;
                }

                int lookupKey = LookupKey.GetCombinedKey(type, player, machineID);

                // The directly hit target is skipped only when hitDirectCube is set and both id
                // and type match.
                if (hitDirectCube && player == directHitPlayerId && hitTargetType == type)
                    continue;
				
                IMachineMap machineMap = machineManager.GetMachineMapLookupKey(lookupKey);
                Rigidbody rb = rigidbodyDataContainer.GetRigidBodyDataLookupKey(lookupKey);


                if (!playersHitDone.Contains(player) && type == TargetType.Player)
                    playersHitDone.Add(player);

                _gridAlignedCheckDependency.Populate(
                    pos, rb, pos, centerTransformed.normalized, sphere.radius, machineMap, type, null);


                if (GridAllignedLineCheck.GetCubeInGridStepLine(_gridAlignedCheckDependency,
                    ref _gridAlignedCheckResult))
                {
                    Target result = new Target();
                    result.cube = machineMap.GetCellAt(_gridAlignedCheckResult.hitGridPos).info;

                    // A missing or destroyed cell records no distance, so another collider on the
                    // same machine can still supply a cube.
                    if (result.cube == null || result.cube.isDestroyed)
                        continue;
                    else
                    {
                        Vector3 cubePosition = GridScaleUtility.GetCubeWorldPosition(_gridAlignedCheckResult.hitGridPos, rigidbodyDataContainer.GetRigidBodyData(type, player), type);
                        result.distance = (cubePosition - pos).magnitude;

                        float nearest;
                        // Equal distances replace the stored one; only a strictly farther cube is
                        // dropped.
                        if (minDistance.TryGetValue(lookupKey, out nearest) && result.distance > nearest)
                            continue;

                        minDistance[lookupKey] = result.distance;

                        switch (type)
                        {
                            case TargetType.TeamBase: hitResult.teamBases[player] = result; break;
                            case TargetType.FusionTower: hitResult.fusionTowers[player] = result; break;
                            case TargetType.Player: hitResult.players[player] = result; break;
                        }
                    }
                }
            }
        }
		

		// Fallback for player machines that were overlapped but gave no cube; an exception for one
		// player is logged so the remaining players are still processed.
		foreach (int playerId in playersHitDone)
        {
            if (!hitResult.players.ContainsKey(playerId))
            {
                try
                {
					SplashDamageCubesToCOM(sphere, playerId, ref hitResult, TargetType.Player);

				}
				catch (System.Exception ex)
				{
					Debug.LogException(ex);
				}
            }
        }
    }

    /// <summary>
    /// Casts one grid line from the explosion centre to the machine's world centre of mass and
    /// records the first cube met. Nothing is recorded if no cube is met, the cube is destroyed, or
    /// the type is not TeamBase, FusionTower or Player.
    /// </summary>
    public void SplashDamageCubesToCOM(Sphere sphere, int playerFromRoot, ref HitResult hitResult, TargetType targetType)
    {
        float minDistance = float.MaxValue;
        IMachineMap machineMap = machineManager.GetMachineMap(targetType, playerFromRoot);
        Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData(targetType, playerFromRoot);
        Vector3 pos = sphere.position;
        Vector3 dir = rb.worldCenterOfMass - pos;

        _gridAlignedCheckDependency.Populate(
            pos, rb, pos, dir.normalized, sphere.radius, machineMap, targetType, null);


        if (!GridAllignedLineCheck.GetCubeInGridStepLine(_gridAlignedCheckDependency,
            ref _gridAlignedCheckResult))
            return;

        Target result = new Target();

        result.cube = machineMap.GetCellAt(_gridAlignedCheckResult.hitGridPos).info;

        if (LayerToTargetType.IsTargetDestructible(targetType))
        {
            Vector3 cubePosition = GridScaleUtility.GetCubeWorldPosition(_gridAlignedCheckResult.hitGridPos, rigidbodyDataContainer.GetRigidBodyData(targetType, playerFromRoot), targetType);
            result.distance = (cubePosition - pos).magnitude;

            if (result.distance > minDistance)
                return;

            if (result.cube.isDestroyed) // don't hit a dead cube
                return;

            switch (targetType)
            {
				//permanent machines (the world)
				case TargetType.Environment:
				case TargetType.FusionShield:    
                    return;

				//machines
				case TargetType.TeamBase: hitResult.teamBases[playerFromRoot] = result; break;
                case TargetType.FusionTower: hitResult.fusionTowers[playerFromRoot] = result; break;
                case TargetType.Player: hitResult.players[playerFromRoot] = result; break;
                default: return;
			}
        }
    }
}
