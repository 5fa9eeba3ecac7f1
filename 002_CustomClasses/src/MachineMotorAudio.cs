/*
 * Drives a machine's wheel sound and up to six per-level motor sounds through Fabric's event
 * manager, with all events attached to one child audio object. Initialize collects wheel providers
 * from the children and places the audio object at a weighted mean wheel position. It then starts
 * the wheel sound, plus one motor sound for each level from 1 to 6 that has a motorised wheel.
 * Tick does nothing until Initialize succeeds. It is registered with TickBehaviour while the
 * component is enabled and updates about 15 times a second for the local machine, or 3 otherwise.
 * Each update sums RPM, load and wheelspin over the active wheels and sends only values that
 * changed. OnEnable and OnDisable restart and stop the sounds.
 */
using Fabric;
using Framework.Tick;
using UnityEngine;
using Simulation;

internal sealed class MachineMotorAudio : MonoBehaviour, ITickable
{
	//SOUNDS
	private ICubeWheelAudioProvider[] _wheels = new ICubeWheelAudioProvider[0];
	/// <summary>
	/// Parallel to _wheels by index; supplies the RPM that Tick reads.
	/// </summary>
	private IWheelRpmProvider[] _wheelsGFX;
	private const int NUM_WHEEL_LEVELS = 6;
	private int _wheelCount;
	/// <summary>
	/// Index is level minus one; a nonzero count means Initialize started that level's motor sound.
	/// </summary>
	private int[] _numMotorisedWheelsPerLevel = new int[NUM_WHEEL_LEVELS];
	private string _wheelSound = string.Empty;
	private string[] _motorSound = new string[NUM_WHEEL_LEVELS];
	private CubeInstance[] _wheelInstances;
	/// <summary>
	/// The last-sent values below let Tick skip SetParameter calls whose value has not changed.
	/// </summary>
	private float lastTotalRPMScale = 0f;
	private float[] lastRpmScale = new float[NUM_WHEEL_LEVELS];
	private float[] lastLoad = new float[NUM_WHEEL_LEVELS];
	private float lastWheelspinScale = 0f;
	/// <summary>
	/// True while the level's OTHER parameter is set to 1.
	/// </summary>
	private bool[] _lastMotorState = new bool[NUM_WHEEL_LEVELS];

	/// <summary>
	/// Countdown; a full update runs once it is below zero, then it is reset to the update
	/// interval.
	/// </summary>
	private float _timeToUpdate = 0f;
	private const float WHEEL_RPM_SCALER = 2f;
	private const float WHEEL_LOAD_SCALER = 2f;
	/// <summary>
	/// Keeps parameters strictly inside 0..1; Tick also treats _clampMin as the stopped state for a
	/// motor sound.
	/// </summary>
	private float _clampMin = 0.0001f;
	private float _clampMax = 0.9999f;
	private const float UPDATE_INTERVAL = 0.33334f;
	private const float UPDATE_INTERVAL_LOCAL = 0.066667f;
	private bool _isWheelSoundPlaying;

	private bool _initialized;
	private GameObject _audioSource;
	private float _activeTime;
	private bool _isLocal;

	internal void Initialize( bool local )
	{
		try
		{
			_isLocal = local;
			SetAudioNames();
			// CubeWheel components are used only when no IndependentWheelGraphics is found.
			_wheels = GetComponentsInChildren<IndependentWheelGraphics>( true );

			if (_wheels == null || _wheels.Length == 0)
			{
				_wheels = GetComponentsInChildren<CubeWheel>( true );
			}

			_wheelCount = _wheels.Length;

			_audioSource = new GameObject( "MotorAudioSource" );
			_audioSource.transform.SetParent( transform );
			_audioSource.transform.localPosition = GetWheelMeanVector( _wheels );

			_wheelInstances = new CubeInstance[_wheelCount];
			_wheelsGFX = new IWheelRpmProvider[_wheelCount];

			if( _wheels.Length != 0 )
			{
				Fabric.EventManager.Instance.PostEvent( _wheelSound, EventAction.PlaySound, null, _audioSource );
				_isWheelSoundPlaying = true;
				int level = 0;
				int sumLevel = 0;
				for( int i = 0; i < _wheelCount; i++ )
				{
					ICubeWheelAudioProvider wheel = _wheels[i];

					if( _wheels[i] != null )
					{
						_wheelInstances[i] = wheel.CubeGameObject.GetComponent<CubeInstance>();
						_wheelsGFX[i] = wheel.CubeGameObject.GetComponent<IndependentWheelGraphics>();
						if( _wheelsGFX[i] == null )
							_wheelsGFX[i] = wheel.CubeGameObject.GetComponent<WheelGraphics>();

						level = wheel.GetLevel();
						sumLevel += level;

						// Wheels with a level outside 1..6, or without a motor, still count
						// towards the mean level but never start a motor sound.
						if( level > 0 && level <= NUM_WHEEL_LEVELS && wheel.IsMotorized )
						{
							// Only the first motorised wheel of a level starts its sound and sets
							// the initial LOAD; later wheels only raise the count.
							if( _numMotorisedWheelsPerLevel[level - 1] == 0 )
							{
								Fabric.EventManager.Instance.PostEvent( _motorSound[level - 1], EventAction.PlaySound, null, _audioSource );
								Fabric.EventManager.Instance.SetParameter( _motorSound[level - 1], "LOAD", wheel.GetLoad() * WHEEL_LOAD_SCALER, _audioSource );
							}
							_numMotorisedWheelsPerLevel[level - 1]++;
						}
					}
				}

				// Divides by every wheel slot. For example, levels 2, 2 and 5 give a mean of 3.
				float meanLevel = (float)sumLevel / _wheels.Length;
				Fabric.EventManager.Instance.SetParameter( _wheelSound, "Level", meanLevel, _audioSource );

			}

			_initialized = true;
		}
		catch( System.Exception e )
		{
			// After a failure Tick stays idle and OnDisable skips stopping the sounds.
			Debug.LogException( e );
			_initialized = false;
		}
	}

	private void StartWheelSound()
	{
	}

	/// <summary>
	/// Level-6 wheels are counted twice, pulling the source towards them. A level-6 wheel at x=2
	/// and a level-1 wheel at x=-1 give (2+2-1)/3 = 1.
	/// </summary>
	Vector3 GetWheelMeanVector( ICubeWheelAudioProvider[] wheels )
	{
		try
		{
			if( wheels.Length == 0 )
				return Vector3.zero;

			Vector3 meanVec = Vector3.zero;
			int num = 0;
			foreach( ICubeWheelAudioProvider wheel in wheels )
			{
				meanVec = meanVec + wheel.CubeGameObject.transform.localPosition;
				num = num + 1;
				if( wheel.GetLevel() == NUM_WHEEL_LEVELS )
				{
					meanVec = meanVec + wheel.CubeGameObject.transform.localPosition;
					num = num + 1;
				}
			}
			return meanVec / (float)num;
		}
		catch( System.Exception e )
		{
			Debug.LogException( e );
			return Vector3.zero;
		}
	}

	public void Tick( float deltaSec )
	{
		//Don't do anything if the wheelsound hasn't been init yet.
		if( !_initialized )
			return;

		//Add up the total activetime sound has been active. While this value is small the motor sounds are restarted on update.
		_activeTime += deltaSec;
		if( _timeToUpdate < 0f && _wheels.Length != 0 ) //If we don't have wheels we don't need updating this reduces the update to basically nothing for a big number of cars.
		{
			// Within the first second after enabling, a motor level whose RPM changed is posted
			// PlaySound again.
			bool firstUpdate = _activeTime < 1f;

			if( _isLocal )
				_timeToUpdate = UPDATE_INTERVAL_LOCAL;
			else
				_timeToUpdate = UPDATE_INTERVAL;

			float wheelSpin = 0;
			float totalRPMScale = 0;
			float totalLoad = 0;
			float[] rpmScales = new float[NUM_WHEEL_LEVELS];
			float[] loadScales = new float[NUM_WHEEL_LEVELS];
			for( int i = 0; i < _wheelCount; i++ )
			{
				ICubeWheelAudioProvider wheel = _wheels[i];
				if( wheel != null && wheel.CubeGameObject.activeSelf )
				{
					// Works out to |RPM| / max RPM × 0.8, so a wheel at its maximum RPM gives 0.8.
					float wheelRpmScale = _wheelsGFX[i].RPM / ( wheel.GetMaxRPM() * (WHEEL_RPM_SCALER + (WHEEL_RPM_SCALER / 4) ) );
					wheelRpmScale = Mathf.Abs( wheelRpmScale ) * WHEEL_RPM_SCALER;
					totalRPMScale += wheelRpmScale;

					float load = wheel.GetLoad() * WHEEL_LOAD_SCALER;
					totalLoad += load;
					wheelSpin += wheel.GetWheelSpin();

					int zeroIndexedLevel = wheel.GetLevel() - 1;

					rpmScales[zeroIndexedLevel] += wheelRpmScale;
					loadScales[zeroIndexedLevel] += load;
				}
			}

			// RPM and wheelspin are averaged over all wheel slots, inactive ones included, while
			// load is summed.
			totalRPMScale = Mathf.Clamp( totalRPMScale / _wheels.Length, _clampMin, _clampMax );
			totalLoad = Mathf.Clamp( totalLoad, _clampMin, _clampMax );
			wheelSpin = Mathf.Clamp( wheelSpin / _wheels.Length, _clampMin, _clampMax );

			bool hasMotor = false;
			// Walks from the highest level down. The highest motorised level and every level above
			// it get OTHER=0; all lower levels get OTHER=1.
			for( int i = NUM_WHEEL_LEVELS - 1; i >= 0; i-- )
			{
				//Flag levels below a higher motorised level through the OTHER parameter
				if( hasMotor == false )
				{
					if( _lastMotorState[i] )
					{
						Fabric.EventManager.Instance.SetParameter( _motorSound[i], "OTHER", 0f, _audioSource );
						_lastMotorState[i] = false;
					}
				}
				else if( !_lastMotorState[i] )
				{
					Fabric.EventManager.Instance.SetParameter( _motorSound[i], "OTHER", 1f, _audioSource );
					_lastMotorState[i] = true;
				}

				//Check for motorised for all wheels on this level - We assume that all wheels of the same level are motorised the same way.
				if( _numMotorisedWheelsPerLevel[i] > 0 )
				{
					// Doubled again before averaging. Two level-3 wheels at max RPM give 1.6 × 2 /
					// 2 = 1.6, which is clamped to 0.9999.
					float rpmScale = Mathf.Clamp( ( rpmScales[i] * WHEEL_RPM_SCALER ) / _numMotorisedWheelsPerLevel[i], _clampMin, _clampMax );
					if( lastRpmScale[i] != rpmScale )
					{
						Fabric.EventManager.Instance.SetParameter( _motorSound[i], "RPM", rpmScale, _audioSource );

						// Hitting the floor stops the motor sound, and leaving it restarts it;
						// both happen only when the value changed.
						if( rpmScale == _clampMin )
						{
							Fabric.EventManager.Instance.PostEvent( _motorSound[i], EventAction.StopSound, null, _audioSource );
						}
						else if( lastRpmScale[i] == _clampMin || firstUpdate )
						{
							Fabric.EventManager.Instance.PostEvent( _motorSound[i], EventAction.PlaySound, null, _audioSource );
						}

						lastRpmScale[i] = rpmScale;
					}

					float loadScale = Mathf.Clamp( loadScales[i] / _numMotorisedWheelsPerLevel[i], _clampMin, _clampMax );
					if( lastLoad[i] != loadScale )
					{
						Fabric.EventManager.Instance.SetParameter( _motorSound[i], "LOAD", loadScale, _audioSource );
						lastLoad[i] = loadScale;
					}
					hasMotor = true;
				}
			}

			// The wheel sound is updated only when its values change, like the motor parameters.
			if( lastTotalRPMScale != totalRPMScale )
			{
				Fabric.EventManager.Instance.SetParameter( _wheelSound, "RPM", totalRPMScale, _audioSource );
				lastTotalRPMScale = totalRPMScale;
			}

			if( lastWheelspinScale != wheelSpin )
			{
				Fabric.EventManager.Instance.SetParameter( _wheelSound, "WHEELSPIN", wheelSpin, _audioSource );
				lastWheelspinScale = wheelSpin;
			}
		}
		else
		{
			_timeToUpdate -= deltaSec;
		}
	}


	private void OnEnable()
	{
		// Resetting _activeTime makes the next updates count as first updates. Resetting
		// _timeToUpdate makes an update follow within a couple of ticks.
		TickBehaviour.Instance.Add( this );
		_activeTime = 0;
		_timeToUpdate = 0;

		// The flag stops the wheel sound being posted twice, since Initialize also posts it.
		if (_isWheelSoundPlaying == false)
		{
			Fabric.EventManager.Instance.PostEvent( _wheelSound, EventAction.PlaySound, null, _audioSource );
			_isWheelSoundPlaying = true;
		}
	}

	private void OnDisable()
	{
		TickBehaviour.Instance.Remove( this );
		// Nothing to stop if Initialize failed or the event manager no longer exists.
		if( !_initialized || Fabric.EventManager.Instance == null )
			return;

		if (_isWheelSoundPlaying)
		{
			Fabric.EventManager.Instance.PostEvent( _wheelSound, EventAction.StopSound, null, _audioSource );
			_isWheelSoundPlaying = false;
		}

		// Stops only the motor levels that Initialize started.
		for( int i = 0; i < _motorSound.Length; i++ )
		{
			if( _numMotorisedWheelsPerLevel[i] > 0 )
			{
				Fabric.EventManager.Instance.PostEvent( _motorSound[i], EventAction.StopSound, null, _audioSource );
			}
		}
	}

	/// <summary>
	/// Must run before any event is posted, which is why Initialize calls it first.
	/// </summary>
	private void SetAudioNames()
	{
		_wheelSound = "KUB_DEMO_fabric_Wheels";
		_motorSound[0] = "KUB_DEMO_fabric_Motor_lvl01";
		_motorSound[1] = "KUB_DEMO_fabric_Motor_lvl02";
		_motorSound[2] = "KUB_DEMO_fabric_Motor_lvl03";
		_motorSound[3] = "KUB_DEMO_fabric_Motor_lvl04";
		_motorSound[4] = "KUB_DEMO_fabric_Motor_lvl05";
		_motorSound[5] = "KUB_DEMO_fabric_Motor_lvl06";
	}
}
