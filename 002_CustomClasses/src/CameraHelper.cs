using Simulation;
using System;
using System.Collections.Generic;
using UnityEngine;
using Svelto.IoC;

#pragma warning disable CS0649

/// <summary>
/// Tracks the camera's distance to each spawned machine. Values are cached and recomputed only
/// after _minimumAgeForUpdate seconds, which gives a cheap distance for detail levels.
/// </summary>
internal class CameraHelper : IInitialize
{
	//how many degrees from the center of the users FOV must the machine be in to start it's 'distance penalty' up to _outOfFovDistMult
	private const float OUT_OF_FOV_THRESHOLD = 64f;
	private const float OUT_OF_FOV_DIST_MULT = 4f;

	/// <summary>
	/// Rigidbodies of the local player's machines, for which distance is always 0.
	/// </summary>
	private HashSet<Rigidbody> _localRigidbodies = new HashSet<Rigidbody>();
	private Dictionary<Rigidbody, MachineDistanceData> _machineData = new Dictionary<UnityEngine.Rigidbody, MachineDistanceData>();

	private float _minimumAgeForUpdate; // a machine's position and distance to the user will only get updated this many seconds
	private float _qualityScalingMultiplier;

	private Camera _mainCam;
	private Transform _camT;

#pragma warning disable CS0626
    [Inject(true)]
    internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

    [Inject(true)]
    internal MachineSpawnDispatcher spawnDispatcher { private get; set; }

    [Inject(true)]
    internal SpectateTarget spectateTarget { private get; set; }

    [Inject(true)]
    internal PlayerTeamsContainer teamsContainer { private get; set; }

    [Inject(true)]
    internal LivePlayersContainer livePlayersContainer { private get; set; }

    [Inject(true)]
    internal ZoomMode zoomMode { private get; set; }
#pragma warning restore CS0626

    public void OnDependenciesInjected()
	{
		// The base interval is 1.5 s, scaled up on lower quality: for example, 1.5 * 1.2 = 1.8 s
		// at levels 0 and 1.
		_minimumAgeForUpdate = 1.5f;

		// Levels above 5 leave the multiplier at 0, which makes every scaled distance 0.
		int qualityLevel = QualitySettings.GetQualityLevel();
		switch ( qualityLevel )
		{
			case ( 0 ):
			case ( 1 ):
				_qualityScalingMultiplier = 1.5f;
				_minimumAgeForUpdate *= 1.2f;
				break;
			case ( 2 ):
			case ( 3 ):
				_qualityScalingMultiplier = 1.25f;
				_minimumAgeForUpdate *= 1.1f;
				break;
			case ( 4 ):
				_qualityScalingMultiplier = 1.1f;
				_minimumAgeForUpdate *= 1.05f;
				break;
			case ( 5 ):
				_qualityScalingMultiplier = 1.0f;
				break;
		}

		spectateTarget.spectateTargetChanged += SpectateTargetChanged;
		zoomMode.OnZoomModeChange += OnZoomChanged;
		spawnDispatcher.onAfterSpawnedIn += OnPlayerSpawnedIn;
		spawnDispatcher.onAfterSpawnedOut += OnPlayerSpawnedOut;
		spawnDispatcher.OnEntitySpawnedIn += OnEntitySpawnedIn;
	}

	private void SpectateTargetChanged( int playerId )
	{
		// A dead player has no rigidbody to refresh.
		if ( livePlayersContainer.IsPlayerDead( TargetType.Player, playerId ) )
			return;

		Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData( TargetType.Player, playerId );
		if ( _machineData.TryGetValue( rb, out MachineDistanceData data ) )
		{
			// Setting the time to 0 makes the age equal the time since level load, so the next
			// query recomputes, unless the level is younger than the interval.
			data.timeLastUpdated = 0;
			data.timeLastUpdatedUnscaled = 0;
		}
	}

	private void OnZoomChanged( ZoomType type, float fov )
	{
		// Changing the zoom changes the FOV offset and the penalty, so all active cached distances
		// are marked stale.
		foreach ( var rbData in _machineData )
		{
			var rb = rbData.Key;
			if ( !rb.gameObject.activeInHierarchy )
				continue;
			var data = rbData.Value;
			data.timeLastUpdated = 0;
			data.timeLastUpdatedUnscaled = 0;
		}
	}

	private void OnEntitySpawnedIn( TargetType type, int id, int team, PreloadedMachine machine )
	{
		Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData( type, id );
		if ( !_machineData.ContainsKey( rb ) )
		{
			// The age starts past the interval, so the first query always computes.
			MachineDistanceData data = new MachineDistanceData( -_minimumAgeForUpdate, 0f );
			_machineData.Add( rb, data );
		}
	}

	private void OnPlayerSpawnedIn( SpawnInParamaters p )
	{
		Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData( TargetType.Player, p.playerId, p.machineId );
		if ( !_machineData.ContainsKey( rb ) )
		{
			MachineDistanceData data = new MachineDistanceData( -_minimumAgeForUpdate, 0f );
			// Local machines go into _localRigidbodies instead of _machineData and are never
			// penalised.
			if ( teamsContainer.IsMe( p.playerId, TargetType.Player ) )
			{
				Utility.Console.Log( $"MainCameraUtility: found local machine id{ p.machineId }" );
				// The rigidbody stored here comes from the preloaded machine, not rb, so it can
				// differ from what lookups later pass in.
				_localRigidbodies.Add( p.preloadedMachine.rbData[0].rigidBody );
			}
			else
			{
				_machineData.Add( rb, data );
			}
		}
	}

	private void OnPlayerSpawnedOut( SpawnOutParamaters data )
	{
		// This lookup does not pass machineId, unlike spawn-in.
		Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData( TargetType.Player, data.playerId );
		if ( _machineData.ContainsKey( rb ) )
		{
			_machineData.Remove( rb );
		}
	}

	///<summary>
	///This method also retrieves the main camera. This will only be done once during the session, regardless of how many times this is called.
	///</summary>
	internal Camera GetMainCamera()
	{
		// Unity's null check is true again after the camera is destroyed, so the camera is found
		// again after a scene change.
		if ( _mainCam == null ) //only find main camera once per session
		{
			_mainCam = Camera.main;
			_camT = _mainCam.transform;
		}
		return _mainCam;
	}

	internal Transform GetMainCameraTransform()
	{
		if ( _camT == null ) //only find main camera once per session
		{
			GetMainCamera();
		}
		return _camT;
	}

	internal float GetScalingMultiplier()
	{
		return _qualityScalingMultiplier;
	}

	/// <summary>
	/// Measures from a point pushed forward along the view as the FOV narrows below 60 degrees, so
	/// zooming in brings objects closer. For example, FOV 30 moves it 30 units.
	/// </summary>
	internal float GetDistanceFromPoint( Vector3 point, bool scaledByQuality = true, float outOfFovDistMult = OUT_OF_FOV_DIST_MULT, bool useXZOnly = false, float m_height = 0f )
	{
		try
		{
			GetMainCameraTransform();
			// Horizontal distance only, with the camera taken to be m_height above the point.
			if ( useXZOnly == true )
			{
				Vector3 camPos = _camT.position;
				return Vector3.Distance( new Vector3( camPos.x, point.y + m_height, camPos.z ), point );
			}
			Vector3 heightOffset = ( _camT.forward * Mathf.Clamp01( 1 - ( _mainCam.fieldOfView / 60f ) ) ) * 60f;
			if ( scaledByQuality == true )   //penalty for being outwith the center of the users fov and 
			{
				Vector3 camPos = _camT.position;
				float angle = Vector3.Angle( _camT.forward, point - camPos ); // how many degrees away from the middle of the cameras fov is this machine
				float mult = _qualityScalingMultiplier;
				// Points more than 64 degrees off the view centre are treated as farther away, 4
				// times by default.
				if ( angle > OUT_OF_FOV_THRESHOLD )
				{
					mult *= outOfFovDistMult;
				}
				return Vector3.Distance( _camT.position + heightOffset, point ) * mult; // distance between machine and the user's camera
			}
			else
			{
				return Vector3.Distance( _camT.position + heightOffset, point );
			}
		}
		catch ( Exception e )
		{
			Utility.Console.LogError( e );
			// Returns 0 on failure, which counts as in range for every InRange check.
			return 0f;
		}
	}

	internal float GetDistanceFromMachine( Rigidbody machineRigidbody, bool scaledByQuality = true )
	{
		try
		{
			if ( _localRigidbodies.Contains( machineRigidbody ) )
				return 0;

			// The indexer throws for an unknown rigidbody, so the catch returns 0.
			MachineDistanceData data = _machineData[machineRigidbody];

			if ( scaledByQuality == true ) //get distance values from the perspective of the players fov of a machine
			{
				// The scaled and unscaled distances are cached with separate timestamps, so asking
				// for one does not refresh the other.
				if ( data.Age > _minimumAgeForUpdate ) //only get the distance of the machine if enough time has passed since last calculation
				{
					data.distance = GetDistanceFromPoint( machineRigidbody.worldCenterOfMass, scaledByQuality );
					data.timeLastUpdated = TimeC.timeSinceLevelLoad;
				}
			}
			else //get distance values from the perspective of the pure distance of a machine
			{
				if ( data.AgeUnscaled > _minimumAgeForUpdate ) //only get the distance of the machine if enough time has passed since last calculation
				{
					data.distanceUnscaled = GetDistanceFromPoint( machineRigidbody.worldCenterOfMass, scaledByQuality );
					data.timeLastUpdatedUnscaled = TimeC.timeSinceLevelLoad;
				}
			}

			if ( scaledByQuality == true ) //return the respective stored values.
				return data.distance;
			else
				return data.distanceUnscaled;
		}
		catch ( Exception e )
		{
			Utility.Console.LogError( e );
			return 0f;
		}
	}

	internal float GetDistanceFromMachine( TargetType type, int playerId, bool scaledByQuality = true )
	{
		try
		{
			// The spectated player always counts as distance 0.
			if ( type == TargetType.Player && playerId == spectateTarget.spectatedPlayerId ) //if this is the spectated player we always return 0 distance
			{
				return 0f;
			}
			Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData( type, playerId );
			return GetDistanceFromMachine( rb, scaledByQuality );
		}
		catch ( Exception e )
		{
			Utility.Console.LogError( e );
			return 0f;
		}
	}

	internal bool InRange( Vector3 point, float maxDistance, bool scaledByQuality = true )
	{
		float distFromPoint = GetDistanceFromPoint( point, scaledByQuality );
		return distFromPoint < maxDistance;
	}

	internal bool InRangeToMachine( Rigidbody rigidbody, float maxDistance, bool scaledByQuality = true )
	{
		float distFromMachine = GetDistanceFromMachine( rigidbody, scaledByQuality );
		return distFromMachine < maxDistance;
	}

	internal bool InRangeToMachine( TargetType type, int playerId, float maxDistance, bool scaledByQuality = true )
	{
		float distFromMachine = GetDistanceFromMachine( type, playerId, scaledByQuality );
		return distFromMachine < maxDistance;
	}

	/// <summary>
	/// The same as the scaled distance but with no quality multiplier, so recordings do not depend
	/// on quality settings.
	/// </summary>
	internal float GetDistanceFromPointForReplayRecording( Vector3 point, float outOfFovDistMult = OUT_OF_FOV_DIST_MULT )
	{
		try
		{
			GetMainCameraTransform();
			Vector3 heightOffset = ( _camT.forward * Mathf.Clamp01( 1 - ( _mainCam.fieldOfView / 60f ) ) ) * 60f;

			//penalty for being outwith the center of the users fov and 
			Vector3 camPos = _camT.position;
			float angle = Vector3.Angle( _camT.forward, point - camPos ); // how many degrees away from the middle of the cameras fov is this machine
			float mult = 1.0f;
			if ( angle > OUT_OF_FOV_THRESHOLD )
			{
				mult *= outOfFovDistMult;
			}
			return Vector3.Distance( _camT.position + heightOffset, point ) * mult; // distance between machine and the user's camera
		}
		catch ( Exception e )
		{
			Utility.Console.LogError( e );
			return 0f;
		}
	}

	/// <summary>
	/// Cached distances and timestamps, which are refreshed in place through the reference held in
	/// _machineData.
	/// </summary>
	private class MachineDistanceData
	{
		internal float timeLastUpdated;
		internal float timeLastUpdatedUnscaled;
		internal float distance;
		internal float distanceUnscaled;

		public MachineDistanceData( float timeLastUpdated, float distance )
		{
			this.timeLastUpdated = timeLastUpdated;
			timeLastUpdatedUnscaled = timeLastUpdated;
			this.distance = distance;
			distanceUnscaled = distance;
		}

		internal float Age { get { return TimeC.timeSinceLevelLoad - timeLastUpdated; } }

		internal float AgeUnscaled { get { return TimeC.timeSinceLevelLoad - timeLastUpdatedUnscaled; } }
	}
}
