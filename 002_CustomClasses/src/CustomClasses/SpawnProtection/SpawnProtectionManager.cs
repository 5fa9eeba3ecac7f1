/*
 * Tracks spawn protection per player. StartProtection shows a HUD status icon for the local or
 * another player, attaches a pooled particle effect if the player is alive, and records an expiry
 * in network time. HasProtection compares that expiry with the current network time, and
 * RaisePlayerHit uses it to raise OnSpawnProtectedPlayerHit only for protected targets. Effect
 * objects come from a numbered pool preallocated at framework initialization and built by
 * InitiateEffect.
 */
namespace CustomClasses.SpawnProtection;

using System.Collections.Generic;
using AttachEffects;
using CustomClasses.UI;
using global::Simulation;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Utility;

internal class SpawnProtectionManager : IWaitForFrameworkInitialization
{
	const string EFFECT_POOL_NAME = "SpawnProtectionGFX";
	const int EFFECT_POOL_ID = 4621;

	public event SpawnProtectedPlayerHit OnSpawnProtectedPlayerHit;
	
	[Inject]
	LivePlayersContainer livePlayersContainer { get; set; }

	[Inject]
	PlayerTeamsContainer teamsContainer { get; set; }
	
	[Inject]
	GameObjectPool pool { get; set; }

	[Inject]
	IMonoBehaviourFactory mbFactory { get; set; }
	
	[Inject]
	StatusEffectHudController statusEffectHud { get; set; }

	/// <summary>
	/// Counter used only to give each built effect object a unique name suffix.
	/// </summary>
	int _count = 0;
	/// <summary>
	/// Expiry per player id in NetworkTime.Time units; entries are overwritten but never removed
	/// here.
	/// </summary>
	Dictionary<int, double> _invulnTimes = new();

	ComponentCache _cache = new(ComponentCacheType.GetComponent);

	public void OnFrameworkInitialized()
	{
		// Preallocates half the lobby player count using integer division, capped at two: 6
		// players gives min(2, 3) = 2, and 1 player gives 0.
		pool.Preallocate(EFFECT_POOL_NAME, EFFECT_POOL_ID, Mathf.Min(2, LobbyClientUnity.CountPlayers()/2), InitiateEffect);
	}

	internal void StartProtection(int playerId, double duration)
	{
		// Zero durations are rejected along with negative ones.
		if (duration <= 0d)
		{
			Console.Log($"attempted to start negative duration spawn protection effect. duration was {duration}");
			return;
		}

		if (teamsContainer.IsMe(playerId, TargetType.Player))
		{
			Console.Log($"Start protection on local player {playerId}. duration: {duration}");
			
			if (statusEffectHud != null)
			{
				// The HUD end time is the current float network time plus the duration, so 5
				// seconds at time 100 ends at 105.
				float durationF = (float)duration;
				
				statusEffectHud.ShowLocalPlayerEffect(0, "StatusEffect_SpawnProtection",
					new Color(0f, 0.50f, 1f), new Color(0f, 0.67f, 1f), "Spawn Protection", 
					durationF, NetworkTime.FloatTime + durationF, Utils.TimeType.NetworkTime);
			}
		}
		else
		{
			if (statusEffectHud != null)
			{
				float durationF = (float)duration;
				statusEffectHud.ShowOtherPlayerEffect(playerId, 0, "StatusEffect_SpawnProtection", 
					new Color(0f, 0.50f, 1f), NetworkTime.FloatTime + durationF);
			}
		}

		// A dead player gets no effect, but the expiry below is still recorded.
		if (livePlayersContainer.IsPlayerAlive(TargetType.Player, playerId))
		{
			GameObject go = pool.Use(EFFECT_POOL_NAME, EFFECT_POOL_ID, null, InitiateEffect);

			var effect = go.GetCachedComponent<AttachEffect>(_cache);
			effect.Attach(playerId, (float)duration);
		}
		else
		{
			Console.LogWarning($"Starting protection on {playerId} without effect - player is dead");
		}
		
		UpdateInvulnerabilityTime(playerId,duration);
	}

	internal void UpdateInvulnerabilityTime(int playerId, double duration)
	{
		// Overwrites any earlier expiry, so a shorter new duration can end protection sooner.
		_invulnTimes[playerId] = NetworkTime.Time+duration;
	}

	void InitiateEffect(GameObject obj)
	{
		// Appends the running count to the name, so the second object built named X becomes X_1.
		obj.gameObject.name = FastConcatUtility.FastConcat(obj.gameObject.name, "_", _count.ToString());
		_count++;

		GameObject loopPrefab = AssetBundleContainer.LoadGameObject("SpawnProtectionLoopGFX", "SpawnProtection");
		GameObject endPrefab = AssetBundleContainer.LoadGameObject("SpawnProtectionEndGFX", "SpawnProtection");

		ParticleSystem loopSys = null;
		ParticleSystem endSys = null;

		// A prefab that fails to load leaves its particle system null when passed to Initiate.
		if (loopPrefab != null)
		{
			loopPrefab = Object.Instantiate(loopPrefab, Vector3.zero, loopPrefab.transform.rotation) as GameObject;
			loopSys = loopPrefab.GetComponent<ParticleSystem>();
		}

		if (endPrefab != null)
		{
			endPrefab = Object.Instantiate(endPrefab, Vector3.zero, endPrefab.transform.rotation) as GameObject;
			endSys = endPrefab.GetComponent<ParticleSystem>();
		}

		var spawnProtectionEffect = obj.AddComponent<AttachEffect>();
		spawnProtectionEffect.startScaleMultiplier = 0.9f;
		mbFactory.Build(spawnProtectionEffect);
		
		spawnProtectionEffect.Initiate(loopSys, endSys, 3f);

		// Binds the object to the same numbered pool it was drawn from.
		AutoRecycleBehaviour arb = obj.AddComponent<AutoRecycleBehaviour>();
		arb.SetNumberedPool(pool, EFFECT_POOL_ID);
	}

	public bool HasProtection(int playerId)
	{
		// Protection needs an expiry strictly later than now; a player never protected returns
		// false.
		return _invulnTimes.TryGetValue(playerId,out double value) && value > NetworkTime.Time;
	}

	internal void RaisePlayerHit(int shooterId, int hitPlayerId)
	{
		// Handler exceptions are logged rather than passed back to the caller reporting the hit.
		try
		{
			if (HasProtection(hitPlayerId))
			{
				OnSpawnProtectedPlayerHit?.Invoke(shooterId, hitPlayerId);
			}
		}
		catch (System.Exception e)
		{
			Console.LogError(e);
		}
        
	}

	public delegate void SpawnProtectedPlayerHit(int shooterId, int hitPlayerId);
}
