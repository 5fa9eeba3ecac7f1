/*
 * Adds a height-based global fog to the main camera and keeps its height and start distance
 * following the local player's machine. The night-fog choice is fixed at construction. Start waits
 * one end of frame (two for night fog), registers for late ticks and builds the fog only when
 * scene fog is on. Each late tick then eases the fog height and fades the start distance in from 1
 * unit.
 */
using UnityEngine;
using CustomClasses;
using CustomClasses.ReplaySystem;
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using System.Collections;
using System.Reflection;

namespace CustomClasses.Graphical
{
	internal class SimulationGlobalFogController : IWaitForFrameworkInitialization, ILateTickable
	{
		const float FADE_IN_TIME = 1.5f;

		[Inject(true)]
		internal CameraHelper camHelper { get; set; }
		[Inject(true)]
		internal ITicker ticker { get; set; }
		[Inject(true)]
		internal MachineSpawnDispatcher spawnDispatcher { get; set; }
		[Inject(true)]
		internal PlayerTeamsContainer teamsContainer { get; set; }
		[Inject(true)]
		internal RigidbodyDataContainer rigidbodyContainer { get; set; }
		[Inject(true)]
		internal GroundHeightManager gh { get; set; }

		GlobalFog _behaviour;
		Camera _camera;

		float _groundHeight;
		float _fogFade;
		float _fogDist;

		bool _useNightFog;

		public SimulationGlobalFogController()
		{
			_useNightFog = LobbyClientUnity.nightBattle && !LobbyClientUnity.isHalloweenBattle && ReplayStatic.CompatibilityGameVersion < 6323;
		}

		public void OnFrameworkInitialized()
		{
			spawnDispatcher.onSpawnedIn += OnLocalSpawnedIn;
			TaskRunner.Instance.Run(Start());
		}

		/// <summary>
		/// Unsubscribes after the first local spawn, so only that spawn restarts the fade from
		/// zero.
		/// </summary>
		private void OnLocalSpawnedIn(SpawnInParamaters data)
		{
			if(data.playerId == teamsContainer.localPlayerId)
			{
				_fogFade = 0;
				spawnDispatcher.onSpawnedIn -= OnLocalSpawnedIn;
			}
		}

		IEnumerator Start()
		{
			yield return WaitCache.WaitForEndOfFrame();
			if(_useNightFog)
			{
				yield return WaitCache.WaitForEndOfFrame();
			}

			ticker.AddLate(this);

			if(RenderSettings.fog)
			{
				_groundHeight = gh.GetGroundHeight();
				Camera cam = camHelper.GetMainCamera();
				Build(cam);
			}
		}

		void Build(Camera cam)
		{
			_camera = cam;
			var obj = cam.gameObject;
			GlobalFog fog = obj.AddComponent<GlobalFog>();
			_behaviour = fog;
			fog.fogShader = AssetBundleContainer.GetShader("Hidden/GlobalFog");
			fog.globalFogColor = RenderSettings.fogColor;
			if(_useNightFog)
			{
				fog.globalDensity = 0.894179964f;
				fog.heightScale *= 6;
				// Example: fog from 100 to 500 gives a start distance of 100 + 400 × 0.725 = 390
				// at night, or 412 by day with 0.78.
				_fogDist = Mathf.Lerp(RenderSettings.fogStartDistance, RenderSettings.fogEndDistance, 0.725f);
			}
			else
			{
				// The day fog component starts disabled, and LateTick only drives an enabled one.
				fog.enabled = false;
				fog.globalDensity = 0.8516f;
				_fogDist = Mathf.Lerp(RenderSettings.fogStartDistance, RenderSettings.fogEndDistance, 0.78f);
			}

			fog.CheckResources();

			// fogMaterial is a private field of GlobalFog, so it is read by reflection after
			// CheckResources.
			FieldInfo fogMatField = typeof(GlobalFog).GetField("fogMaterial", BindingFlags.NonPublic | BindingFlags.Instance);
			Material fogMaterial = fogMatField.GetValue(fog) as Material;
			fogMaterial.renderQueue = 10000; // make it transparent and show up in front of planets LUL
		}

		public void LateTick(float deltaSec)
		{
			if(!teamsContainer.OwnIdIsRegistered())
				return;

			if(_behaviour && _behaviour.enabled)
			{
				var rb = rigidbodyContainer.GetRigidBodyData(TargetType.Player, teamsContainer.localPlayerId);
				float y = rb.worldCenterOfMass.y;

				// Example by day: ground 0 and machine at 100 give a target height of 92.5. The 11
				// × deltaSec factor gets there quickly, and jumps there outright on frames of 1/11
				// s or longer because Mathf.Lerp clamps.
				if(y < _groundHeight)
					y = _groundHeight;

				if(_useNightFog)
				{
					_behaviour.height = Mathf.Lerp(_behaviour.height, Mathf.Lerp(_groundHeight, y, 0.97f), 11 * deltaSec);
				}
				else
				{
					_behaviour.height = Mathf.Lerp(_behaviour.height, Mathf.Lerp(_groundHeight, y, .925f), 11 * deltaSec);
				}

				if(_fogFade < 1)
				{
					_fogFade += deltaSec / FADE_IN_TIME;
					_fogFade = Mathf.Clamp01(_fogFade);
				}

				_behaviour.startDistance = Mathf.Lerp(1f, _fogDist, _fogFade);
			}
		}
	}
}
