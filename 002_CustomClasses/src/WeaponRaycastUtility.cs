using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Casts a weapon's shot through the scene and reports what it hits first: the environment, a
/// fusion shield of the other side, or a cube of a robot, team base or fusion tower.
/// </summary>
internal static class WeaponRaycastUtility
{
	public const string ENEMY_FUSION_SHIELD_TAG = "EnemyFusionShield";
	public const string ALLY_FUSION_SHIELD_TAG = "AllyFusionShield";

	public const int environmentLayer = GameLayers.ENVIRONMENT;

	const int PLAYERS_MASK = 1 << GameLayers.MCOLLIDERS | 1 << GameLayers.LOCAL_PLAYER_COLLIDERS | 1 << GameLayers.AICOLLIDERS;
	const int WEAPON_MASK = GameLayers.ENVIRONMENT | PLAYERS_MASK | 1 << GameLayers.TEAM_BASE | 1 << GameLayers.FUSION_TOWER | 1 << GameLayers.FUSION_SHIELD;
	const float CUBE_SEARCH_DISTANCE = 2f;

	static readonly GridAllignedLineCheck.GridAlignedCheckDependency _gridCheck = new GridAllignedLineCheck.GridAlignedCheckDependency();
	static readonly Comparison<RaycastHit> _byDistance = (a, b) => a.distance.CompareTo(b.distance);

	public struct Ray
	{
		public Vector3 startPosition;
		public Vector3 direction;
		public float range;
	}

	public sealed class Parameters
	{
		public MachineRootContainer machineRootContainer;
		public PlayerTeamsContainer playerTeamsContainer;
		public NetworkMachineManager machineManager;
		/// <summary>
		/// The tag of the fusion shields that stop this shot (those of the other side).
		/// </summary>
		public string fusionShieldTag;
		public int shooterId;
		/// <summary>
		/// Cells of the shooter's own machine the shot passes through (the weapon's own cubes).
		/// </summary>
		public HashSet<Byte3> ignoredSelfCells;
		public List<Collider> ignoredColliders;
		public bool ignorePendingDamage;
		public bool raycastSelf = true;
		public bool raycastPlayersOnly;
		public bool sphereCast;
		public float sphereCastRadius;
	}

	public struct HitResult
	{
		public Vector3 hitPoint;
		public Vector3 normal;
		public TargetType targetType;
		public int hitTargetId;
		public bool hitSelf;
		public bool hitAlly;
		public bool hitOwnBase;
		public Transform hitTransformRoot;
		public GridAllignedLineCheck.GridAlignedHitResult gridHit;
	}

	/// <summary>
	/// False when nothing is hit within the range; the result then keeps its values.
	/// </summary>
	public static bool RaycastWeaponHit(Ray ray, Parameters parameters, ref HitResult result)
	{
		return Raycast(ray, parameters, !parameters.ignorePendingDamage, ref result);
	}

	/// <summary>
	/// Like a hit, but a cube that pending damage is about to destroy can still be aimed at.
	/// </summary>
	public static bool RaycastWeaponAim(Ray ray, Parameters parameters, ref HitResult result)
	{
		return Raycast(ray, parameters, false, ref result);
	}

	static bool Raycast(Ray ray, Parameters parameters, bool skipPendingDestroyed, ref HitResult result)
	{
		int mask = parameters.raycastPlayersOnly ? PLAYERS_MASK : WEAPON_MASK;
		RaycastHit[] hits = parameters.sphereCast
			? Physics.SphereCastAll(ray.startPosition, parameters.sphereCastRadius, ray.direction, ray.range, mask)
			: Physics.RaycastAll(ray.startPosition, ray.direction, ray.range, mask);
		Array.Sort(hits, _byDistance);

		for (int i = 0; i < hits.Length; i++)
		{
			Collider collider = hits[i].collider;
			if (parameters.ignoredColliders != null && parameters.ignoredColliders.Contains(collider))
				continue;

			TargetType type = LayerToTargetType.Types[collider.gameObject.layer];
			if (type == TargetType.FusionShield && !collider.gameObject.CompareTag(parameters.fusionShieldTag))
				continue;

			if (!LayerToTargetType.IsTargetDestructible(type))
			{
				Fill(ref result, hits[i], type, -1, collider.transform);
				return true;
			}

			GameObject board = GameUtility.GetMachineBoard(collider.transform);
			int targetId = parameters.machineRootContainer.GetPlayerFromRoot(type, board);
			bool hitSelf = type == TargetType.Player && targetId == parameters.shooterId;
			if (hitSelf && !parameters.raycastSelf)
				continue;

			IMachineMap machineMap = parameters.machineManager.GetMachineMap(type, targetId, parameters.machineRootContainer.GetMachineIdFromRoot(type, board));
			_gridCheck.Populate(hits[i].point, GameUtility.GetMachineRigidbody(collider.transform), hits[i].point, ray.direction,
				CUBE_SEARCH_DISTANCE, machineMap, type, hitSelf ? parameters.ignoredSelfCells : null);
			_gridCheck.skipPendingDestroyed = skipPendingDestroyed;

			GridAllignedLineCheck.GridAlignedHitResult gridHit = default(GridAllignedLineCheck.GridAlignedHitResult);
			if (!GridAllignedLineCheck.GetCubeInGridStepLine(_gridCheck, ref gridHit))
				continue;

			Fill(ref result, hits[i], type, targetId, collider.transform);
			result.gridHit = gridHit;
			result.hitSelf = hitSelf;
			result.hitAlly = type == TargetType.Player && !hitSelf
				&& parameters.playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, targetId, parameters.shooterId);
			result.hitOwnBase = type != TargetType.Player
				&& parameters.playerTeamsContainer.ArePlayersOnTheSameTeam(type, targetId, TargetType.Player, parameters.shooterId);
			return true;
		}

		return false;
	}

	static void Fill(ref HitResult result, RaycastHit hit, TargetType type, int targetId, Transform hitTransform)
	{
		result.hitPoint = hit.point;
		result.normal = hit.normal;
		result.targetType = type;
		result.hitTargetId = targetId;
		result.hitSelf = false;
		result.hitAlly = false;
		result.hitOwnBase = false;
		result.hitTransformRoot = hitTransform.root;
	}
}
