/*
 * Applies thrust from a jet cube to its parent's rigidbody while the input for its facing
 * direction is held, and shows jet particles near the camera. Input is sampled on each regular
 * tick and force is applied on each physics tick, so both tick lists joined in OnEnable must run.
 * Thrust ramps up over a spin-up time, falls off as forward speed nears a level-dependent top
 * speed, and is limited by the ceiling height manager.
 */
using System.Collections.Generic;
using Framework.Tick;
using Simulation;
using UnityEngine;

internal class CubeJet : MonoBehaviour, IRemoteMultiplayer, IPausableFunctionalCube, IOverclockable, ITickable, IPhysicallyTickable, IGetDistanceFromCamera, ISkipCubeCombining
{
	public int Level = 1;

	[SerializeField]
	private float ForceMagnitude = 1f;
	[SerializeField]
	private float MaxVelocity = 1f;

    [SerializeField]
    internal DiminishingReturnsScalar diminishingReturns;

    public ParticleSystem[] jetParticleSystems;

	internal float speedModifierValue = 1f;
	internal float maxCeilingModifierValue = 1f;

    private bool _functionalsEnabled = true;
	private Rigidbody _rb;
	private float _thrustStartTime;

    private float _initialMaxVelocity;

    [Svelto.IoC.Inject(true)]
    internal CeilingHeightManager ceilingHeightManager { private get; set; }

    public float distanceFromCamera { private get; set; }

    public bool isRemotePlayer { private get; set; }

    internal CubeFace FacingDirection { get; set; }

    internal CubeInput cubeInput { get; private set; }

    public Transform T { get; private set; }

    internal bool input { get; private set; }

    private bool _prevInput { get; set; }

    public override string ToString()
    {
        return base.ToString() + string.Format(" [FacingDirection: {0}, Level: {1}]", FacingDirection, Level);
    }

    public void SetFunctionalsEnabled(bool enabled)
    {
        this._functionalsEnabled = enabled;
    }

    public void LevelUp(OverclockerLevelData levelData)
    {
        // Scales from the value captured in Awake, so repeated level-ups replace the top speed
        // rather than compound it.
        MaxVelocity = levelData.thrusterTopSpeed * _initialMaxVelocity;
    }

    internal float spinUpTimeFromActiveHelium;

    void Awake()
    {
        T = transform;
        cubeInput = gameObject.AddComponent<CubeInput>();
        _initialMaxVelocity = MaxVelocity;
    }

    bool _isSimulationState;
    void Start()
    {
        // Read once at start, so a jet created outside the simulation state never thrusts.
        _isSimulationState = WorldSwitching.GetGameState() == GameState.Simulation;

        if (T.parent != null)
        {
            _rb = T.parent.rigidbody;
        }
        foreach (var ps in jetParticleSystems)
        {
            if (ps != null) { ps.Stop(); }
        }
    }

    void OnEnable()
    {
        _tick = 0;
        // Resetting the start time restarts the spin-up ramp whenever the cube is re-enabled.
        _thrustStartTime = TimeC.timeSinceLevelLoad;
        TickBehaviour.Instance.Add(this);
        TickBehaviour.Instance.AddPhysical(this);
    }

    void OnDisable()
    {
        TickBehaviour.Instance.Remove(this);
        TickBehaviour.Instance.RemovePhysical(this);

        foreach (var ps in jetParticleSystems)
        {
            if (ps != null) { ps.Stop(); }
        }

        _prevInput = false;
        input = false;
    }

    protected virtual float GetSpinUpTime()
    {
        return spinUpTimeFromActiveHelium;
    }

    private void ApplyThrust()
    {
        // input equal to _prevInput means the key was held on two consecutive input samples, so
        // the first sample after a press adds no force.
        if (_isSimulationState && input && _prevInput == input)
        {
            float spinUpTime = GetSpinUpTime();
            float spinUpMultiplier = 1f;
            // Linear ramp: with a 2 s spin-up, the multiplier is 0.25 at 0.5 s after thrust began
            // and reaches 1 at 2 s; a zero spin-up time skips the ramp.
            if (spinUpTime > float.Epsilon) { spinUpMultiplier = Mathf.Clamp01((TimeC.timeSinceLevelLoad - _thrustStartTime) / spinUpTime); }

            float maxCurrentVelocity = MaxVelocity * speedModifierValue;            

            // Only forward speed counts, clamped to 0..max, so moving backwards is treated as
            // standing still.
            float velocityMagnitude = Mathf.Clamp(Vector3.Dot(_rb.velocity, T.forward), 0, maxCurrentVelocity);
            float velocityDiffMult = InterpollationCurves.GetCurve(velocityMagnitude, maxCurrentVelocity, InterpollationCurve.SharpInverseSquare);
            
            var forceMagnitude = T.forward * ForceMagnitude * velocityDiffMult * diminishingReturns.diminishingReturnsValue * spinUpMultiplier;
            forceMagnitude = ceilingHeightManager.ApplyMaxCeilingToForce(forceMagnitude, T.position.y, maxCeilingModifierValue);
            _rb.AddForceAtPosition(forceMagnitude, T.position);
        }
    }

	private void ProcessParticles()
	{
		for (int i = 0; i < jetParticleSystems.Length; ++i)
		{
			var jetParticleSystem = jetParticleSystems[i];
			if (jetParticleSystem == null) 
			{ 
				continue; 
			}

            // Particles play only within a camera distance of 70 plus 10 per level, which is 80 at
            // level 1.
            bool playAmount = input && distanceFromCamera < 70f + Level * 10;

            if(playAmount) 
			{
				jetParticleSystem.Play(); 
			}
			else
			{
				jetParticleSystem.Stop();
			}
		}
    }

    public void PhysicsTick(float deltaSec)
    {
        if (isRemotePlayer == false && _functionalsEnabled && _rb != null)
        {
            ApplyThrust();
        }

        // Particles update on every sixth physics tick, at counts 5, 11, 17 and so on after
        // enabling.
        if (++_tick % 6 == 5)
        {
            ProcessParticles();
        }
    }

    private int _tick;
    public void Tick(float deltaSec)
    {
        UpdateInput();
    }

    private void UpdateInput()
    {
        _prevInput = input;
        input = cubeInput[FacingDirection] && _functionalsEnabled;

        if (input && input != _prevInput)
        {
            _thrustStartTime = TimeC.timeSinceLevelLoad;
        }
    }
}
